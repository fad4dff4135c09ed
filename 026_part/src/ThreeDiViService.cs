using FaceRecognition;

/// <summary>
/// The engine's service, shared by all the face channels of the process: started (and its licence
/// checked) by the first channel that acquires it, removed when the last one releases it.
/// </summary>
internal class ThreeDiViService
{
	private readonly string _libraryPath;
	private readonly string _configDirectory;
	private readonly object _lock = new object();
	private int _users;

	public ThreeDiViService(string libraryPath, string configDirectory)
	{
		_libraryPath = libraryPath;
		_configDirectory = configDirectory;
	}

	/// <summary>Throws FaceException with the engine's error code when the engine does not start.</summary>
	public void Acquire()
	{
		lock (_lock)
		{
			if (_users == 0)
			{
				uint code = ThreeDiViNative.InitService(_libraryPath, _configDirectory);
				if (code != 0)
				{
					throw new FaceException(string.Format("The 3DiVi face engine did not start (error {0}): {1}.", code, Describe(code)));
				}
			}

			_users++;
		}
	}

	public void Release()
	{
		lock (_lock)
		{
			if (_users > 0 && --_users == 0)
			{
				ThreeDiViNative.RemoveService();
			}
		}
	}

	public static string Describe(uint code)
	{
		switch (code)
		{
			case 1: return "the engine's configuration folder is missing";
			case 2: return "no valid licence";
			case 3: return "the service is not started";
			case 4: return "a configuration file can't be read";
			default: return "engine error";
		}
	}
}
