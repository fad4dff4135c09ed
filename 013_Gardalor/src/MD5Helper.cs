using System.Security.Cryptography;
using System.Text;

namespace Gardalor
{
    /// <summary>The password hash that the configuration and AuthInfo keep: MD5 of the UTF-8 text, in lower-case hex.</summary>
    public static partial class MD5Helper
    {
        public static string MD5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }

        /// <summary>An empty password stays empty (no password); any other is hashed.</summary>
        public static string MD5HashWithCheckEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : MD5Hash(text);
        }
    }
}
