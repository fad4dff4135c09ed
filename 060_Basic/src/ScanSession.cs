/// <summary>
/// State for one scan: hosts, port, credentials, aliases and a completion event.
/// </summary>
internal struct ScanSession
{
	public System.Threading.ManualResetEvent CompletionEvent;
	public System.Net.NetworkCredential Credentials;
	public string[] Hosts;
	public int Port;
	public string[] Aliases;
}
