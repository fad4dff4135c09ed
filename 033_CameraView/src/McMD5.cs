using System.Security.Cryptography;
using System.Text;

namespace CameraView
{
    /// <summary>
    /// MD5 of a byte value: set ValueAsByte, read FingerPrint as lowercase hex. Login sends the
    /// password only in this form.
    /// </summary>
    public class McMD5
    {
        public byte[] ValueAsByte { get; set; }

        public string FingerPrint
        {
            get
            {
                using (var md5 = MD5.Create())
                {
                    var sb = new StringBuilder();
                    foreach (var b in md5.ComputeHash(ValueAsByte ?? new byte[0]))
                        sb.Append(b.ToString("x2"));
                    return sb.ToString();
                }
            }
        }
    }
}
