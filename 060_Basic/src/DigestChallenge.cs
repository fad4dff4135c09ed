/*
 * Holds the values of an HTTP Digest challenge: the parameterised constructor reads realm, nonce,
 * qop and opaque from the challenge text, stores the caller's credentials and builds a random
 * client nonce. NonceCount is not set here and stays zero.
 */
using System;
using System.Linq;
using System.Text;

[Obsolete("Устарело от 28.08.2018. Использовать \"AuthentificatorFactory\"")]
public class DigestChallenge
{
    public string Realm;
    public string Nonce;
    public string UserName;
    public string Password;
    public string Qop;
    public string ClientNonce;
    public int NonceCount;
    private readonly System.Security.Cryptography.RandomNumberGenerator _random = System.Security.Cryptography.RandomNumberGenerator.Create();
    private readonly string _opaque = string.Empty;
    private static readonly System.Text.RegularExpressions.Regex OpaqueRegex = new System.Text.RegularExpressions.Regex("opaque=\"(?<opaque>[^\"]+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    public DigestChallenge()
    {
    }

    public DigestChallenge(string challenge, string userName, string password)
    {

        Realm = HeaderParser.ExtractValue(challenge, "realm=", new[] { '"' }, new[] { '"' });
        Nonce = HeaderParser.ExtractValue(challenge, "nonce=", new[] { '"' }, new[] { '"' });
        // This is a plain substring test, so "qop" appearing anywhere in the header triggers the
        // extraction, not only a qop= parameter.
        if (challenge.Contains("qop"))
        {
            Qop = HeaderParser.ExtractValue(challenge, "qop=", new[] { '"' }, new[] { ',', '"' });
        }

        System.Text.RegularExpressions.Match opaqueMatch = OpaqueRegex.Match(challenge);
        if (opaqueMatch.Success)
        {
            // Without a match, the opaque value stays the empty string it was initialised with.
            _opaque = opaqueMatch.Groups["opaque"].Value;
        }


        UserName = userName;
        Password = password;


        byte[] firstPart = new byte[16];
        byte[] secondPart = new byte[16];
        byte[] thirdPart = new byte[16];

        _random.GetBytes(firstPart);
        _random.GetBytes(secondPart);
        _random.GetBytes(thirdPart);

        // Only the first four bytes of each buffer are read. x2 pads to at least two hex digits,
        // so 26 becomes 1a and a negative value prints eight digits. The nonce is therefore 6 to
        // 24 characters long.
        ClientNonce = BitConverter.ToInt32(firstPart, 0).ToString("x2") +
                      BitConverter.ToInt32(secondPart, 0).ToString("x2") +
                      BitConverter.ToInt32(thirdPart, 0).ToString("x2");
    }

    public string Opaque => _opaque;
}
