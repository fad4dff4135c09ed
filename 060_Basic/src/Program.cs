/*
 * Parses a digest authentication challenge header into realm, nonce, qop and opaque values, stores
 * the given credentials, and builds a random client nonce. Only the three-argument constructor
 * does this work; the parameterless one leaves every field unset.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;


[Obsolete("Устарело от 28.08.2018. Использовать \"AuthentificatorFactory\"")]
public class DigestChallenge
{
	// В качестве входных параметров выступают данные 401-х ответов.
	public String ClientNonce;
	public String UserName;
	public String Password;
	public Int32 NonceCount;
	public String Qop;
	public String Realm;
	public String Nonce;
	
	private readonly
	System.Security.Cryptography.RandomNumberGenerator
	QRNG = System.Security.Cryptography.RandomNumberGenerator.Create ();
	
	private readonly System.String _opaque = String.Empty;
	
	public DigestChallenge ()
	{
		;
	}
	
	public DigestChallenge (String head, String log, String pass)
	{
	    this.Realm = HeaderParser.ExtractValue (
	        head,
	        "realm=",
	        new [] { Convert.ToChar ('"') },
	        new [] { Convert.ToChar ('"') }
	    );
	    
	    this.Nonce = HeaderParser.ExtractValue (
	        head,
	        "nonce=",
	        new [] { Convert.ToChar ('"') },
	        new [] { Convert.ToChar ('"') }
	    );
	    
	    // Qop stays null when the header has no "qop" substring anywhere.
	    if (head.Contains ("qop")) {
	        this.Qop = HeaderParser.ExtractValue (
	            head,
	            "qop=",
	            new [] { Convert.ToChar ('"') },
	            new [] { Convert.ToChar (','), Convert.ToChar ('"') }
	        );
	    }
	    
	    // The match is case-insensitive and captures up to the next quote; without a match Opaque
	    // stays empty.
	    Match match = OpaqueRegex.Match (head);
	    if (match.Success) {
	        this._opaque = match.Groups ["opaque"].Value;
	    }
	    
	    this.UserName = log;
	    this.Password = pass;
	    
	    Byte[] first = new Byte[16];
	    Byte[] second = new Byte[16];
	    Byte[] third = new Byte[16];
	    
	    this.QRNG.GetBytes (first);
	    this.QRNG.GetBytes (second);
	    this.QRNG.GetBytes (third);
	    // Each 16-byte buffer contributes only its first four bytes. "x2" means at least two hex
	    // digits, so 5 gives "05" and a negative value gives eight, making ClientNonce 6 to 24
	    // characters long.
	    this.ClientNonce = BitConverter.ToInt32 (first, 0).ToString ("x2")
	    + BitConverter.ToInt32 (second, 0).ToString ("x2")
	    + BitConverter.ToInt32 (third, 0).ToString ("x2");
	}
	
	public String Opaque {
	    get {
	        return this._opaque;
	    }
	}
	
	private static readonly Regex OpaqueRegex = new Regex (
	    "opaque=\"(?<opaque>[^\"]+)",
	    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant
	);
	
}
