/// <summary>
/// Настройки обновления и установки.
/// </summary>
public class UpdateFlags : Gardalor.IService, IUpdateFlags
{	

	/// <summary>
	/// Returns a constant false and reads no setting, so callers always see automatic updates as
	/// off.
	/// </summary>
	public bool IsAutoUpdateEnabled()
	{
		return false;
	}

	public bool IsTelemetryEnabled()
	{
		return false;
	}

	public bool IsSilentInstall()
	{
		return false;
	}

	public bool IsProxyEnabled()
	{
		return false;
	}

	public bool IsBetaChannel()
	{
		// Likewise fixed at false, as are the other flags here.
		return false;
	}
}
