// The obfuscator's encrypted-string calls (Module.u/v/w/y/z<string>(uint)). Their decryptor is not in the repository and
// nothing here decodes them: each call returns a placeholder made from its number only, so the code runs without its
// hidden strings (a placeholder names no real file, logger or format).
internal static class Module
{
    internal static T u<T>(uint id) => Placeholder<T>(id);

    internal static T v<T>(uint id) => Placeholder<T>(id);

    internal static T w<T>(uint id) => Placeholder<T>(id);

    internal static T y<T>(uint id) => Placeholder<T>(id);

    internal static T z<T>(uint id) => Placeholder<T>(id);

    private static T Placeholder<T>(uint id)
    {
        return (T)(object)("#" + id);
    }
}
