using System;
using System.Reflection;

/// <summary>
/// Использовать данный атрибут вместо <see cref="ObfuscationAttribute"/> (MC)
/// </summary>
internal class McObfuscationAttribute : Attribute
{
    /// <summary>
    /// The argument is accepted and discarded; the attribute records nothing at run time.
    /// </summary>
    public McObfuscationAttribute(String value)
    {
    }
}
