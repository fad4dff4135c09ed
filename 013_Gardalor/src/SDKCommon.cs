/*
 * Shared SDK definitions: attributes that plugin classes carry to state a GUI name, a localized
 * name key, and whether they have settings, plus a static class of constants and helpers. The
 * helpers build a user agent from the product and version constants, Base64-encode text as UTF-8,
 * find an assembly's folder, and supply default thread and dispatcher priorities for plugin work.
 * Each attribute allows one instance per class and is inherited by subclasses.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace Gardalor
{
    /// <summary>
    /// Name attribute for Interface GUI
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class PluginGUINameAttribute : Attribute
    {
        public string GUIName;

        public PluginGUINameAttribute (string guiName)
        {
            GUIName = guiName;
        }
    }

    /// <summary>
    /// Name key in LCID files attribute for Interface GUI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class PluginGUILocalizedNameAttribute : Attribute
	{
		public string GUINameKey;

		public PluginGUILocalizedNameAttribute(string guiNameKey)
		{
			GUINameKey = guiNameKey;
		}
	}

    /// <summary>
    /// Interfaces attribute with GUI settings
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class PluginHasSettingsAttribute : Attribute
    {
		/// <summary>
		/// This attribute carries no data; its presence on a class is all it conveys.
		/// </summary>
		public PluginHasSettingsAttribute ()
        {
        }
    }

	/// <summary>
	/// Interfaces attribute with GUI settings what should be displayed under interface properties
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class PluginHasRequiredSettingsAttribute : Attribute
	{
		public PluginHasRequiredSettingsAttribute()
		{
		}
	}

	/// <summary>
	/// Holds only constants and static members; const values are compiled into calling assemblies,
	/// so changing one means rebuilding those callers.
	/// </summary>
	public class SDKCommon
	{
		public const string StaticVersion = "2.5.163";
		public const string IpDevicePackMinimumCoreVersion = "1.12.0";

		public const string StaticAssemblyCompany = "Example Vendor, LLC";
        public const string StaticAssemblyProduct = "Callevel-Gorizont";
        public const string StaticAssemblyCopyright = "Copyright © 2018";

        /// <summary>User-Agent that the SDK's own HTTP requests send.</summary>
        public static string UserAgent
        {
            // Joins the product and version constants with a slash, in product/version form.
            get { return StaticAssemblyProduct + "/" + StaticVersion; }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of text, so "ab" (bytes 0x61 0x62) becomes "YWI="; a null text
        /// makes GetBytes throw ArgumentNullException.
        /// </summary>
        public static string Base64EncodeString(string text)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
        }

		/// <summary>
		/// These identifiers are kept as text; some are lowercase and others uppercase, so any
		/// textual matching against them has to settle on how it handles case.
		/// </summary>
		public const string FaceRecognitionCognitecAnalystId = "a202c213-5e53-4ba0-93a3-a761274bcba8";
		public const string FaceRecognition3DiViAnalystId = "90CCBB3C-1394-4C55-AF89-C160679F05D0";

		public const string PlateRecognitionCalvaraAnalystId = "b102c212-4e53-3ba0-83a3-e761274bcba9";
		public const string PlateRecognitionAutoMarshalAnalystId = "5E779E1C-6AC9-4561-A004-1F4B11760B31";

		public const string AnalystTrackerId = "86C4DA90-11F3-4EF6-9420-8EAEB1D565A0";
		public const string AnalystTamperingId = "37EA4B56-949B-4AB7-B8A7-80EB116BF56D";
		public const string AnalystPeopleCounterId = "3FD6A594-8795-44F9-B1E1-8D53112E518C";
		public const string AnalystPeopleCounter3DId = "19E81851-F745-4F71-AE70-1D4B7BC3900B";
		public const string AnalystCrowdCounterId = "65051ABD-6493-4078-A187-628A1E04FCEF";
		public const string AnalystQueueCounterId = "35FC4843-AE5F-4954-8C38-B899224ED576";

		public const string AnalystHeatMapsId = "EDF48EE0-78B0-45C0-93A0-98E739996124";
		public const string AnalystAbandonedObjectId = "EDF48EE0-55B0-75C0-93A0-98E739AA6124";
		public const string AnalystActivityMonitoringId = "C1E048A3-362B-4902-B588-51EA50A4B497";

		public const string AnalystAutoZoomId = "87206A47-7423-4060-B4EC-A9EFC518EA78";
		public const string AnalystFishEyeId = "A20F7DEA-F95E-4259-854D-85A2CC3D63D2";

		public const string SmokeFireDetectorId = "F41B3543-2738-4D8B-9FCE-E2399A7E9220";
		public const string ShelfDetectorId = "4DB4D1D7-1F67-440F-9ED2-182C78184105";
		public const string HardHatDetectorId = "AC4507D5-3F91-43B2-BD43-7832E7A984AD";

		public const string IndexatorQualityTestId = "567415CE-2F41-4471-8B6D-3908CD7C999C";

		public const string MotionDetectorId = "62389AA2-1481-4278-BB15-AC4996BF4418";

		public const string AnalyticId = "D8A61B35-215A-4C91-8565-B5A565E63B62";
		public const string FaceRecognitionEventId = "427F1CC3-2C2F-4F50-8865-56AE99C3610D";
		public const string PlateRecognitionEventId = "C9D6D086-C965-4CF8-AEF6-85B3894E3A4A";

		public const int CameraNetworkTimeout = 15000;
		/// <summary>
		/// CodeBase is a file URI with escaped characters; UriBuilder takes its path,
		/// UnescapeDataString turns sequences such as %20 back into spaces, and GetDirectoryName
		/// drops the file name.
		/// </summary>
		public static string GetAssemblyDirectory(Assembly assembly)
		{
            var uri = new UriBuilder(assembly.CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

		/// <summary>
		/// This is a fixed value with no backing field; plugin threads given it run below normal
		/// scheduling priority.
		/// </summary>
		public static ThreadPriority DefaultPluginThreadPriority
		{
			get { return ThreadPriority.BelowNormal; }
		}

		/// <summary>
		/// In WPF's ordering, Background dispatcher priority queues work after input and rendering
		/// operations.
		/// </summary>
		public static DispatcherPriority DefaultPluginDispatcherPriority
		{
			get { return DispatcherPriority.Background; }
		}
	}
}
