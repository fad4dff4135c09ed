using System;
using Gardalor.Config;

namespace Gardalor.ActiveDirectory
{
    /// <summary>A user of the configuration whom the domain authenticates: the password is the domain's.</summary>
    [Serializable]
    public class ActiveDirectoryUser : User
    {
        public ActiveDirectoryUser(string name, string domainName, string domainPassword)
        {
            Id = Guid.NewGuid();
            Name = name;
            DomainName = domainName;
            DomainPassword = domainPassword;
        }

        public string DomainName { get; set; }

        public string DomainPassword { get; set; }

        public override bool IsExternal
        {
            get { return true; }
        }

        /// <summary>The name with its domain: DOMAIN\name (the name alone when there is no domain).</summary>
        public string FullUserName
        {
            get { return string.IsNullOrEmpty(DomainName) ? Name : DomainName + "\\" + Name; }
        }
    }

    /// <summary>A domain group entered in the configuration as a user: each member of the group logs in under it.</summary>
    [Serializable]
    public class ActiveDirectoryGroup : User
    {
        public ActiveDirectoryGroup(string groupName, string domainName, string sid = null)
        {
            Id = Guid.NewGuid();
            Name = groupName;
            DomainName = domainName;
            Sid = sid;
        }

        public string GroupName
        {
            get { return Name; }
        }

        public override bool IsExternal
        {
            get { return true; }
        }

        public string DomainName { get; set; }

        /// <summary>The security id of the group in the domain.</summary>
        public string Sid { get; set; }
    }
}
