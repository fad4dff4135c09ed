using System;
using System.Net.Mail;

namespace Gardalor.GUI.Mail
{
    /// <summary>Checks that a text is one e-mail address.</summary>
    public interface IEmailValidator
    {
        bool IsValidEmail(string email);
    }

    /// <summary>An address is valid when it parses as a mail address, is the whole text and has a domain with a dot.</summary>
    public class EmailValidator : IEmailValidator
    {
        public bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            try
            {
                var address = new MailAddress(email);
                return address.Address == email && address.Host.Contains(".") && !address.Host.EndsWith(".", StringComparison.Ordinal);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
