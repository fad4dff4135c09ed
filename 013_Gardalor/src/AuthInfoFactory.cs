using System;
using System.Text;

namespace Gardalor
{
    /// <summary>Reads credentials from an HTTP or RTSP Authorization header.</summary>
    public static class AuthInfoFactory
    {
        /// <summary>
        /// "Basic base64(user:password)" gives the user and the password as the client typed it (the caller hashes
        /// it, see MD5Helper); any other header, or one that does not decode, gives null.
        /// </summary>
        public static AuthInfo ParseAuthInfo(string authorizationHeader)
        {
            if (authorizationHeader == null || !authorizationHeader.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorizationHeader.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            var colon = credentials.IndexOf(':');
            if (colon < 0)
                return null;
            return AuthInfo.CreateFromStrings(credentials.Substring(0, colon), credentials.Substring(colon + 1));
        }
    }
}
