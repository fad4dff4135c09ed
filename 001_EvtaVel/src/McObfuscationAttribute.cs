/*
 * Declares an attribute whose constructor accepts one string and discards it.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
    public McObfuscationAttribute(string d) { }
}
