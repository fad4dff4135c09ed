using System;

namespace Gardalor
{
    /// <summary>Where a user is kept.</summary>
    public enum UserType
    {
        Standart,
        External,
        /// <summary>A user of the configuration (Standart under the name that the client programs use).</summary>
        Normal = Standart,
        /// <summary>A user of the configuration (Standart under the name that the standalone host uses).</summary>
        Local = Standart,
        /// <summary>A user of the configuration who signs in to administer it (the plug-ins' settings windows).</summary>
        Admin = Standart,
    }

    /// <summary>
    /// Credentials that a request carries: the user name and the password as the configuration keeps it
    /// (its MD5 hash, see MD5Helper).
    /// </summary>
    [Serializable]
    public class AuthInfo
    {
        public AuthInfo()
            : this(string.Empty, string.Empty)
        {
        }

        public AuthInfo(string userName, string password)
        {
            UserName = userName ?? string.Empty;
            Password = password ?? string.Empty;
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>Where the user is kept: in the configuration (Standart) or in an external directory.</summary>
        public UserType UserType { get; set; }

        /// <summary>True for a user of an external directory (UserType External).</summary>
        public bool IsExternalUser
        {
            get { return UserType == UserType.External; }
            set { UserType = value ? UserType.External : UserType.Standart; }
        }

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
