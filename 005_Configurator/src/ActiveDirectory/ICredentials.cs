namespace Configurator.ActiveDirectory
{
	internal interface ICredentials
	{
		/// <summary>
		/// Полное имя пользователя с доменом, вида domain\username.
		/// </summary>
		string FullUserName { get; }

		/// <summary>
		/// Пароль пользователя.
		/// </summary>
		string Password { get; }
	}
}
