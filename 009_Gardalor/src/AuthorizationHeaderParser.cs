/*
 * Finds a Basic Authorization header line in a raw request and passes its value, including the
 * "Basic " prefix, to AuthInfoFactory.
 */
using System.Text.RegularExpressions;
using Gardalor;

class AuthorizationHeaderParser
{
	private static readonly Regex AuthorizationHeaderRegex = new Regex(string.Format("Authorization: (?<authorizationHeader>Basic .+){0}", "\r\n"));

	public static AuthInfo Parse(string request)
	{
		Match match = AuthorizationHeaderRegex.Match(request);
		if (!match.Success)
		{
			// A request without that header yields null.
			return null;
		}
		return AuthInfoFactory.ParseAuthInfo(match.Groups["authorizationHeader"].Value);
	}
}
