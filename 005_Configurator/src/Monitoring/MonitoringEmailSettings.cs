using System;
using Gardalor.GUI;
using Newtonsoft.Json;

namespace Configurator.Monitoring
{
	/// <summary>How the monitoring service signs in to the SMTP server that it sends its e-mails through.</summary>
	public enum SmtpAuthorizationType
	{
		Other,
		Google,
		Yandex
	}

	/// <summary>
	/// The e-mail settings of the monitoring service (its /api/GetEmailSettings and /api/SetEmailSettings, in JSON): the
	/// sender, the recipients, the SMTP server or the OAuth2 sender account, the language and which problems are mailed.
	/// </summary>
	public class MonitoringEmailSettings
	{
		public MonitoringEmailSettings()
		{
		}

		public MonitoringEmailSettings(string adressFrom, string adressTo, string smtpServerAdress, int smtpServerPort, string smtpServerPass,
			string languageLocale, bool sendServerType, bool sendCameraType, bool sendOtherType, SmtpAuthorizationType smtpAuthorizationType,
			string yandexAddress, string yandexRefreshToken, string googleAddress, string googleRefreshToken)
		{
			AdressFrom = adressFrom;
			AdressTo = adressTo;
			SmtpServerAdress = smtpServerAdress;
			SmtpServerPort = smtpServerPort;
			SmtpServerPass = smtpServerPass;
			LanguageLocale = languageLocale;
			SendServerType = sendServerType;
			SendCameraType = sendCameraType;
			SendOtherType = sendOtherType;
			SmtpAuthorizationType = smtpAuthorizationType;
			YandexAddress = yandexAddress;
			YandexRefreshToken = yandexRefreshToken;
			GoogleAddress = googleAddress;
			GoogleRefreshToken = googleRefreshToken;
		}

		public string AdressFrom { get; set; }
		public string AdressTo { get; set; }
		public string SmtpServerAdress { get; set; }
		public int SmtpServerPort { get; set; }
		public string SmtpServerPass { get; set; }
		public string LanguageLocale { get; set; }
		public bool SendServerType { get; set; }
		public bool SendCameraType { get; set; }
		public bool SendOtherType { get; set; }
		public SmtpAuthorizationType SmtpAuthorizationType { get; set; }
		public string YandexAddress { get; set; }
		public string YandexRefreshToken { get; set; }
		public string GoogleAddress { get; set; }
		public string GoogleRefreshToken { get; set; }
	}

	/// <summary>The JSON of the monitoring service's API, and the log of its errors.</summary>
	internal static class MonitoringJsonExtensions
	{
		public static string Serialize(this object value) => JsonConvert.SerializeObject(value);

		public static T Deserialize<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

		public static void WriteErrorToLog(this Exception e, string message) => ErrorLogger.LogException(e, message);
	}
}
