/*
 * Configures how the server is registered as an operating-system service. The service name,
 * display name and description all come from the first line of a service-name file when that line
 * has text after trimming. Otherwise the name passed to the constructor is used, with a built-in
 * resource string as display name and description. In both cases the service can be stopped and
 * starts automatically.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Text;

internal sealed class ServiceInstaller : ServiceInstallerBase
{
	private const string DefaultServiceTitle = "CallevelGorizont server";

	/// <summary>
	/// The base receives an empty name; the real name is set just below from the file or from this
	/// argument.
	/// </summary>
	public ServiceInstaller(string serviceName) : base(string.Empty)
	{
		string fileServiceName = ServiceInstaller.ReadServiceNameFromFile();
		// A whitespace-only first line trims to an empty string and falls back to the constructor
		// argument, like a missing file.
		if (!IsEmpty(fileServiceName))
		{
			SetServiceName(this, fileServiceName);
			SetDisplayName(this, fileServiceName);
			SetDescription(this, fileServiceName);
		}
		else
		{
			SetServiceName(this, serviceName);
			SetDisplayName(this, Module.y<string>(3007222805u));
			SetDescription(this, Module.y<string>(3007222805u));
		}
		// Applied on both branches, so these settings do not depend on where the name came from.
		SetCanStop(this, true);
		SetStartMode(this, ServiceStartMode.Automatic);
	}

	/// <summary>
	/// Returns null when the file is absent or empty, or when opening or reading throws; the
	/// exception is logged rather than rethrown.
	/// </summary>
	private static string ReadServiceNameFromFile()
	{
		try
		{
			if (FileExists(AppPaths.ServiceNameFilePath))
			{
				using (StreamReader streamReader = OpenStreamReader(AppPaths.ServiceNameFilePath, GetUtf8Encoding()))
				{
					string firstLine = ReadFirstLine(streamReader);
					// ReadLine returns null for a file with no content; otherwise the line is
					// trimmed.
					return (firstLine != null) ? TrimText(firstLine) : null;
				}
			}
		}
		catch (Exception ex)
		{
			LogException(ex, string.Empty);
		}
		return null;
	}

	internal static bool IsEmpty(string value)
	{
		return string.IsNullOrEmpty(value);
	}

	internal static void SetServiceName(ServiceInstallerBase installer, string value)
	{
		installer.SetServiceName(value);
	}

	internal static void SetDisplayName(ServiceInstallerBase installer, string value)
	{
		installer.SetDisplayName(value);
	}

	internal static void SetDescription(ServiceInstallerBase installer, string value)
	{
		installer.SetDescription(value);
	}

	internal static void SetCanStop(ServiceInstallerBase installer, bool value)
	{
		installer.SetCanStop(value);
	}

	internal static void SetStartMode(ServiceInstallerBase installer, ServiceStartMode startMode)
	{
		installer.SetStartType(startMode);
	}

	internal static bool FileExists(string path)
	{
		return File.Exists(path);
	}

	internal static Encoding GetUtf8Encoding()
	{
		return Encoding.UTF8;
	}

	internal static StreamReader OpenStreamReader(string path, Encoding encoding)
	{
		return new StreamReader(path, encoding);
	}

	internal static string ReadFirstLine(TextReader reader)
	{
		return reader.ReadLine();
	}

	internal static string TrimText(string value)
	{
		return value.Trim();
	}

	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}

	internal static void LogException(Exception ex, string text)
	{
		ErrorLog.LogException(ex, text);
	}
}
