/*
 * Declares an attribute whose constructor accepts a reason string and stores nothing.
 */
using System;

internal class McObfuscationAttribute : Attribute
{
	public McObfuscationAttribute(string reason)
	{
	}
}
