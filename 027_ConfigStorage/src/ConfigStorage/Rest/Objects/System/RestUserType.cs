/*
 * Names two user kinds: Standart is 0 and ActiveDirectory is 1.
 */
namespace ConfigStorage.Rest.Objects.System
{
    enum RestUserType
    {
        Standart,
        ActiveDirectory
    }
}
