/*
 * None is last, so default(ErrorState) is EmptyName, not None.
 */
namespace Configurator.TabPermissions.Masters
{
	internal enum ErrorState
	{
		EmptyName,
		NameAlreadyExist,
		InvalidCharactersInName,
		None
	}
}
