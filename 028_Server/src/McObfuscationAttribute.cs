/*
 * Declares an attribute taking one string argument, which its constructor discards.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
    public McObfuscationAttribute(string s) { }
}
