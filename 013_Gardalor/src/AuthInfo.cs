using System;

namespace Gardalor
{
    /// <summary>Where a user is kept.</summary>
    public enum UserType
    {
        Standart,
        External,
    }

    /// <summary>
    /// Credentials that a request carries: the user name and the password as the configuration keeps it
    /// (its MD5 hash, see MD5Helper).
    /// </summary>
    [Serializable]
    public class AuthInfo
    {
        public AuthInfo(string userName, string password)
        {
            UserName = userName ?? string.Empty;
            Password = password ?? string.Empty;
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>Where the user is kept: in the configuration (Standart) or in an external directory.</summary>
        public UserType UserType { get; set; }

        public static AuthInfo CreateFromStrings(string userName, string password)
        {
            return new AuthInfo(userName, password);
        }

        /// <summary>Empty credentials.</summary>
        public static AuthInfo GetDefault()
        {
            return new AuthInfo(string.Empty, string.Empty);
        }

        public override string ToString()
        {
            return UserName;
        }
    }
}
