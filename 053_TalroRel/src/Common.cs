/*
 * Holds helpers for proxy request handling. ProcessParam and ParseQuery decode query-string
 * parameters into a dictionary. The two resolution methods compare a requested size with the
 * gateway's configured high, middle and optional low resolutions from
 * GatewayServerBuilder.Settings. Each one picks the nearest by squared distance.
 * GetNearestGatewayResolution can then swap in the source stream's own size. Both resolution
 * methods throw GardalorException when no builder is available.
 */
using Gardalor;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroRel
{
	public static class Common
	{
		/// <summary>
		/// Строки, передаваемые в параметрах к ссылкам на прокси сервер, могут быть закодированы двойным способом, в зависимости от 
		/// разных кодировок исходной строки
		/// </summary>
		public static string ProcessParam(string val)
		{
			// Example: "Cam%201+A" becomes "Cam%201 A" here and "Cam 1 A" after unescaping.
			val = val.Replace("+", " "); // Пробелы передаются в таком формате.
			return Uri.UnescapeDataString(val).Trim().Replace("\"", ""); // При вводе пробела в именах результат иногда отображается с кавычками
		}

		/// <summary>
		///  Разбирает входную строку на  параметры имя параметра - значение параметра - и добавляет в словарь
		///  Входная строка типа вида "Ключ1=Значение1&Ключ2=Значение2&Ключ3=Значение3"
		///  или просто "Ключ1"
		///  Словарь обнуляется перед добавлением результата разбора.
		/// </summary>
		/// <param name="query"></param> входная строка
		/// <returns> результат разбора в виде словаря </returns>
		public static Dictionary<string, string> ParseQuery(string query)
		{
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			try
			{
				if (!string.IsNullOrEmpty(query))
				{
					// Input with neither '&' nor '=' is treated as one bare key with a null value;
					// that key is not lowercased.
					if (query.Contains('&') || query.Contains('='))
					{
						foreach (string pair in query.Split('&'))
						{
							// When '&' or '=' is present, a segment without '=' is skipped, so
							// "x&y=1" yields only {y: "1"}.
							if (pair.Contains('='))
							{
								string[] valuePair = pair.Split('=');
								string key = ProcessParam(valuePair[0]).ToLowerInvariant();
								// Keys are lowercased and the first occurrence wins: "a=1&A=2"
								// yields {a: "1"}.
								if (!pairs.ContainsKey(key))
								{
									pairs.Add(key, valuePair.Length > 1 ? ProcessParam(valuePair[1]) : null);
								}
							}
						}
					}
					else
					{
						pairs.Add(ProcessParam(query), null);
					}
				}
			}
			catch (Exception E)
			{
				Logger.LogException(E, "ParseStreamName");
			}
			return pairs;
		}

		/// <summary>
		/// Получить разрешение, ближайшее по дистанции (через теорему пифагора)
		/// к параметрам видеопотока.
		/// </summary>
		/// <param name="resolutionX">Ширина видеопотока</param>
		/// <param name="resolutionY">Высота видеопотока</param>
		public static void GetNearestResolution(ref int resolutionX, ref int resolutionY)
		{
			GatewayServerBuilder gsb;
			if (!GatewayServerBuilder.TryGatewayServerBuilder(out gsb))
			{
				throw new GardalorException( "null reference gateway server builder, get nearest resolution" );
			}
			GatewaySettings settings = gsb.Settings;

			// Сравнение по расстоянию. В принципе это Pythagorean theorem 
			//http://en.wikipedia.org/wiki/Pythagorean_theorem
			long hi_diff = ((long)settings.HighResolution.Width - resolutionX) * ((long)settings.HighResolution.Width - resolutionX) +
						   ((long)settings.HighResolution.Height - resolutionY) * ((long)settings.HighResolution.Height - resolutionY);

			long mi_diff = ((long)settings.MiddleResolution.Width - resolutionX) * ((long)settings.MiddleResolution.Width - resolutionX) +
						   ((long)settings.MiddleResolution.Height - resolutionY) * ((long)settings.MiddleResolution.Height - resolutionY);

			bool isLowResEnable = settings.LowResolution.IsEnabled;
			// A disabled low resolution gets distance 0, so every condition below guards it with
			// !isLowResEnable; low can then never be chosen, since high or middle always wins.
			long low_diff = (isLowResEnable)
								? ((long)settings.LowResolution.Width - resolutionX) *
								  ((long)settings.LowResolution.Width - resolutionX) +
								  ((long)settings.LowResolution.Height - resolutionY) * ((long)settings.LowResolution.Height - resolutionY)
								: 0;

			// Ties go to high over middle and to either over low. Example with high 1920x1080,
			// middle 1280x720 and a request of 1300x700: hi_diff = 620²+380² = 528800 and mi_diff
			// = 20²+20² = 800, so middle is chosen.
			if (hi_diff <= mi_diff && (low_diff >= hi_diff || !isLowResEnable))
			{
				resolutionX = settings.HighResolution.Width;
				resolutionY = settings.HighResolution.Height;
				return;
			}
			if (mi_diff <= hi_diff && (low_diff >= mi_diff || !isLowResEnable))
			{
				resolutionX = settings.MiddleResolution.Width;
				resolutionY = settings.MiddleResolution.Height;
				return;
			}
			resolutionX = settings.LowResolution.Width;
			resolutionY = settings.LowResolution.Height;
		}

		public static GatewayResolution GetNearestGatewayResolution(int requestedResolutionX, int requestedResolutionY, int originalResolutionX, int originalResolutionY, bool fullscreenMode, VideoStreamFormats streamFormat)
		{
			GatewayServerBuilder gsb;
			if (!GatewayServerBuilder.TryGatewayServerBuilder(out gsb))
			{
				throw new GardalorException("null reference gateway server builder,get nearest gateway resolution");
			}
			GatewaySettings settings = gsb.Settings;
			// Сравнение по расстоянию. В принципе это Pythagorean theorem 
			//http://en.wikipedia.org/wiki/Pythagorean_theorem
			long hi_diff = ((long)settings.HighResolution.Width - requestedResolutionX) * ((long)settings.HighResolution.Width - requestedResolutionX) +
						   ((long)settings.HighResolution.Height - requestedResolutionY) * ((long)settings.HighResolution.Height - requestedResolutionY);

			long mi_diff = ((long)settings.MiddleResolution.Width - requestedResolutionX) * ((long)settings.MiddleResolution.Width - requestedResolutionX) +
						   ((long)settings.MiddleResolution.Height - requestedResolutionY) * ((long)settings.MiddleResolution.Height - requestedResolutionY);

			bool isLowResEnable = settings.LowResolution.IsEnabled;
			long low_diff = (isLowResEnable)
								? ((long)settings.LowResolution.Width - requestedResolutionX) *
								  ((long)settings.LowResolution.Width - requestedResolutionX) +
								  ((long)settings.LowResolution.Height - requestedResolutionY) * ((long)settings.LowResolution.Height - requestedResolutionY)
								: 0;

			GatewayResolution resolution;
			// Same nearest-of-three selection as GetNearestResolution, but the result is a
			// GatewayResolution with a Type.
			if (hi_diff <= mi_diff && (low_diff >= hi_diff || !isLowResEnable))
			{
				ResolutionTypes selectedResolutionType;
				// In fullscreen MJPEG, when the source has less than twice the requested pixel
				// count, High is labelled Original but keeps the high width and height here.
				if (fullscreenMode && streamFormat == VideoStreamFormats.MJPEG &&
				    originalResolutionX*originalResolutionY < 2*requestedResolutionX*requestedResolutionY)
				{
					selectedResolutionType = ResolutionTypes.Original;
				}
				else
				{
					selectedResolutionType = ResolutionTypes.High;
				}
				resolution = new GatewayResolution(settings.HighResolution) {Type = selectedResolutionType};
			}
			else if (mi_diff <= hi_diff && (low_diff >= mi_diff || !isLowResEnable))
			{
				resolution = new GatewayResolution(settings.MiddleResolution) {Type = ResolutionTypes.Middle};
			}
			else
			{
				resolution = new GatewayResolution(settings.LowResolution) {Type = ResolutionTypes.Low};
			}

			// A small source (0 < area < 50000, e.g. 200x200 = 40000) in fullscreen is returned at
			// its own size at once, and the later checks are skipped.
			if (fullscreenMode && originalResolutionX * originalResolutionY > 0 && originalResolutionX*originalResolutionY < 50000)
			{
				resolution.Height = originalResolutionY;
				resolution.Width = originalResolutionX;
				resolution.Type = ResolutionTypes.Original;

				return resolution;
			}

			// A source smaller than the chosen size in both width and height is passed through at
			// its own size, since upscaling would not add detail.
			if (originalResolutionX*originalResolutionY > 0 && originalResolutionX < resolution.Width && originalResolutionY < resolution.Height)
			{
				resolution.Height = originalResolutionY;
				resolution.Width = originalResolutionX;
				resolution.Type = ResolutionTypes.Original;
			}

			// For MJPEG, a source with less than twice the requested pixel count is sent at its
			// own size, whatever was chosen above.
			if (originalResolutionX * originalResolutionY > 0
				&& originalResolutionX * originalResolutionY < 2 * requestedResolutionX * requestedResolutionY
				&& streamFormat == VideoStreamFormats.MJPEG)
			{
				resolution.Height = originalResolutionY;
				resolution.Width = originalResolutionX;
				resolution.Type = ResolutionTypes.Original;
			}
			return resolution;
		}

		/// <summary>
		/// -1 for a 64-bit process and 1024 MB otherwise.
		/// </summary>
		public static readonly int TotalRAMLimitMegaBytes = Environment.Is64BitProcess ? -1 : 1024;
	}
}
