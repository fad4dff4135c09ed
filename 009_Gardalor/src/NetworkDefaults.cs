/// <summary>
/// Shared constants: three timeouts and a retry count of 3.
/// </summary>
public static class NetworkDefaults
{
	public const int ConnectTimeout = 10000;
	public const int ResponseTimeout = 15000;
	public const int SendTimeout = 10000;
	public const int RetryCount = 3;
}
