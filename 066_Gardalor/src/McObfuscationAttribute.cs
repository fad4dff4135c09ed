/*
 * Attribute whose constructor discards its string argument; instances store nothing.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
    public McObfuscationAttribute(string value)
    {
    }
} //McObfuscationAttribute
