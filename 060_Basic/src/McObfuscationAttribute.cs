/*
 * Attribute taking a method name that its constructor does not store.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
    public McObfuscationAttribute(string MethodName)
    {
    }
}
