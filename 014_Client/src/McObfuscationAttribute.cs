using System;

/// <summary>
/// place allowed to do obfuscate
/// </summary>
internal class McObfuscationAttribute : Attribute
{
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="feature"></param>
    public McObfuscationAttribute(string feature) { }
}
