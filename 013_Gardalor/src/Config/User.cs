using System;

namespace Gardalor.Config
{
    /// <summary>A user of the configuration: name, password hash and group.</summary>
    [Serializable]
    public partial class User
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>The password's hash (MD5Helper), as AuthInfo carries it.</summary>
        public string Password { get; set; }

        public bool IsBlocked { get; set; }

        public UserGroup Group { get; set; }

        public AuthInfo GetAuthInfo()
        {
            return AuthInfo.CreateFromStrings(Name, Password);
        }
    }

    /// <summary>A group of users and the rights that its users share.</summary>
    [Serializable]
    public partial class UserGroup
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool CanConfigure { get; set; }

        public bool CanReceiveSound { get; set; }

        /// <summary>The group's users may receive a channel's main stream (else its alternative one).</summary>
        public bool CanReceiveMainStream { get; set; }

        /// <summary>The group's users may receive video from the mobile gateway.</summary>
        public bool CanGetTranscodedVideoFromMobileServer { get; set; }

        public bool CanManageRec { get; set; }

        public bool CanPTZ { get; set; }

        /// <summary>The group's priority in controlling PTZ cameras.</summary>
        public PtzPriorityLevel PtzPriority { get; set; }
    }
}
