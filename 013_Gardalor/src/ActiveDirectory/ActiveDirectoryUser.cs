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
    }
}
