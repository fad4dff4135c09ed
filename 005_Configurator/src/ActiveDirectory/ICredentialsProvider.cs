namespace Configurator.ActiveDirectory
{
	/// <summary>
	/// ICredentialsProvider
	/// </summary>
	interface ICredentialsProvider
	{
		/// <summary>
		///  true if credential was obtained; otherwise false.
		/// </summary>
		/// <param name="credentials">credentials</param>
		/// <returns>true if the credentials were obtained; otherwise false.</returns>
		bool TryGetCredentials(out ICredentials credentials);
	}
}
