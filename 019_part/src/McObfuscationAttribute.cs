using System;

// ReSharper disable once InconsistentNaming
class McObfuscationAttribute : Attribute
{
    /// <summary>
    /// The argument is ignored; the attribute holds no data.
    /// </summary>
    public McObfuscationAttribute(string s) { }
}
