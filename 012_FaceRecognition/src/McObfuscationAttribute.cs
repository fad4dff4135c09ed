/*
 * Declares an attribute that takes one string argument and keeps nothing.
 */
using System;

class McObfuscationAttribute : Attribute
{
    public McObfuscationAttribute(string value) { }
}
