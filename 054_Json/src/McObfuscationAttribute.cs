/*
 * Attribute that takes an exclude string in its constructor and discards it.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
    public McObfuscationAttribute(string exclude)
    {
    }
}
