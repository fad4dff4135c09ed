/*
 * Serves an authenticated HTTP export of number plate recognition records for one channel and time
 * range, streamed in chunks as a JSON array. ExecuteExport validates the query parameters and
 * checks that the server is started. When GetServerUrl finds the channel bound to another server,
 * it redirects the client there. Otherwise it runs a NumberplateExportTask whose callbacks format
 * each record with FormatResult and EscapeJson and write it straight to the response.
 * _isFirstRecord is shared by those callbacks and decides whether a record opens the array and
 * whether the closing bracket is written; demo mode writes a fixed record every second instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.Analysis.AutoVPRSCommon;
using Gardalor.ClientServer;
using Gardalor.Config;

[RawRequestProcessorRegInfo(RequestName = "autovprs_export", NeedAuth = true, RequestProcessorType = typeof(AutoVprsExportRequestProcessor))]
internal class AutoVprsExportRequestProcessor : HttpRequestProcessorBase
{
	private readonly ServerProvidingService _serverProvidingService;
	/// <summary>
	/// Stays true until the export callback writes its first record; the closing callback reads it
	/// so that ']' is written only after at least one record.
	/// </summary>
	private volatile bool _isFirstRecord = true;

	public AutoVprsExportRequestProcessor(ServerProvidingService serverProvidingService)
	{
		_serverProvidingService = serverProvidingService;
	}
	
	protected override void PrepareResponse()
	{
		// Chunked sending lets records reach the client as they are written, without knowing the
		// content length in advance.
		Response.SendChunked = true;
		Response.AddHeader("Access-Control-Allow-Origin", "*");

		DisableRequestLogging();
	}

	public override void ExecuteExport()
	{
		try
		{
			PtzCommandValidator.Trace("AutoVprsExport");

			Request.InputStream.Close();
			// A query string is required; without '?' no parameter can be present, so the request
			// ends here.
			if (Request.RawUrl.IndexOf('?') == -1)
			{
				FinalResponse("Input parameters required");
				return;
			}

			var login = RequestParameters["login"];

			if (!RequestParameters.ContainsKey("channelid") ||
			    !Guid.TryParse(RequestParameters["channelid"], out var channelId))
			{
				FinalResponse("channelid option required");
				return;
			}

			if (!RequestParameters.ContainsKey("starttime"))
			{
				FinalResponse("Не задано поле starttime");
				return;
			}

			var startTimeStr = RequestParameters["starttime"];

			if (string.IsNullOrWhiteSpace(startTimeStr))
			{
				FinalResponse("Не задано поле starttime (2)");
				return;
			}

			DateTime startTime;

			try
			{
				// Any form DateTime.TryParse accepts is tried first; otherwise the dash-separated
				// form with milliseconds is tried, and its FormatException lands in the catch
				// below.
				if (!DateTime.TryParse(startTimeStr, out startTime))
					startTime = DateTime.ParseExact(startTimeStr, "yyyy-MM-dd-HH-mm-ss-fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

				// The export works in UTC; a time given without an offset is taken as server-local
				// time by this conversion.
				startTime = startTime.ToUniversalTime();
			}
			catch(Exception)
			{
				FinalResponse("Некорректно задано поле startTime");
				return;
			}

			if (!RequestParameters.ContainsKey("finishtime"))
			{
				FinalResponse("Не задано поле finishtime");
				return;
			}

			var finishTimeStr = RequestParameters["finishtime"];
			
			if (string.IsNullOrWhiteSpace(finishTimeStr))
			{
				FinalResponse("Не задано поле finishtime (2)");
				return;
			}

			DateTime finishTime;

			try
			{
				if (!DateTime.TryParse(finishTimeStr, out finishTime))
					finishTime = DateTime.ParseExact(finishTimeStr, "yyyy-MM-dd-HH-mm-ss-fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

				finishTime = finishTime.ToUniversalTime();
			}
			catch (Exception)
			{
				FinalResponse("Некорректно задано поле finishtime");
				return;
			}

			if (ServerContext.GetServerState() != ServerStates.Started)
			{
				FinalResponse("Server state is not active");
				return;
			}


			var isDemo = RequestParameters.ContainsKey("mode") && string.Compare(RequestParameters["mode"], "demo", StringComparison.InvariantCultureIgnoreCase) == 0;

			Response.ContentEncoding = Encoding.UTF8;

			// The redirect happens before any body is written, and the target server receives the
			// same path and query.
			if (GetServerUrl(channelId, out var serverUrl))
			{
				var redirectUrl = serverUrl + Request.RawUrl;
				Response.Redirect(redirectUrl);
				return;
			}

			// AutoFlush pushes each WriteLine out at once, so records stream as the export finds
			// them instead of after it finishes.
			var writer = new StreamWriter(Response.OutputStream, Encoding.UTF8)
			{
				AutoFlush = true
			};

			if (isDemo)
			{
				var initial = true;

				// The demo loop never returns normally; it writes until a write fails or the
				// thread is interrupted, and the catches below then end the request.
				while (true)
				{
					var response = FormatResult(new AutoVPRSExportResult()
					{
						FirstName = "Вася",
						LastName = "Pupkin",
						PlateText = "а999ас159",
						Direction = "In"
					}, initial);

					writer.WriteLine(response);
					initial = false;
					Thread.Sleep(1000);
				}
			}

			// The numberplate event must be registered in the analytics catalog before the export
			// task is built.
			if (!AnalyticsRegistry.GetEventCatalog().EventDescriptions.ContainsKey(
					NumberplateExportTask.NumberplateEventDescriptionId))
			{
				ServerLogger.LogWarning(this, "Не найдено событие распознавания автомобильного номера. Возможно на сервер не установлен модуль распознавания автономеров.");
				FinalResponse("Numberplate event not found");
				return;
			}

			// Reset for each request so the first record written opens the array with '['.
			_isFirstRecord = true;

			var visitor = new NumberplateExportTask(ServerContext.GetServerId(), channelId, startTime, finishTime, 200,
				result =>
				{
					var response = FormatResult(result, _isFirstRecord);
					writer.WriteLine(response);
					_isFirstRecord = false;
				},
				() => false,
				() => false,
				() =>
				{
					// If no record was written, the array was never opened, so nothing is written
					// and the body stays empty.
					if (!_isFirstRecord)
					{
						var response = FormatClosing();
						writer.WriteLine(response);
					}
				}
			);

			visitor.Execute();
		}
		catch (ThreadInterruptedException)
		{
		}
		catch (ThreadAbortException)
		{
		}
		catch (WebException webEx)
		{
			// Network and stream errors while writing end the export and are only logged at info
			// level; thread interruption and abort end it silently.
			ServerLogger.LogInfo(this, webEx.Message);
		}
		catch (IOException ioex)
		{
			ServerLogger.LogInfo(this, ioex.Message);
		}
	}

	/// <summary>
	/// Prefixes each record so that the concatenated records form a JSON array: the first gets '['
	/// and a line break, later ones a comma. For example, two records followed by FormatClosing
	/// give '[ {…}, {…} ]'.
	/// </summary>
	private static string FormatResult(AutoVPRSExportResult result, bool isFirstRecord)
	{
		return $"{(isFirstRecord ? "[\r\n" : ",\r\n\r\n")}{{\r\n" +
			$"\t\"TimeUtc\" : \"{result.TimeUtc.ToString(ExportTimeFormats.NormalDateTimeFormat)}\",\r\n" +
			$"\t\"Numberplate\" : \"{EscapeJson(result.PlateText)}\",\r\n" +
			$"\t\"LastName\" : \"{EscapeJson(result.LastName)}\",\r\n" +
			$"\t\"FirstName\" : \"{EscapeJson(result.FirstName)}\",\r\n" +
			$"\t\"PatronymicName\" : \"{EscapeJson(result.Patronymic)}\",\r\n" +
			$"\t\"Group\" : \"{EscapeJson(result.Groups)}\",\r\n" +
			$"\t\"Direction\" : \"{EscapeJson(result.Direction)}\"\r\n" +
			"}";
	}

	private static string EscapeJson(object value)
	{
		var s = Convert.ToString(value) ?? string.Empty;
		var sb = new StringBuilder(s.Length);
		foreach (var ch in s)
		{
			switch (ch)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (ch < ' ')
						sb.Append("\\u").Append(((int)ch).ToString("x4", CultureInfo.InvariantCulture));
					else
						sb.Append(ch);
					break;
			}
		}
		return sb.ToString();
	}

	private static string FormatClosing()
	{
		return @"]";
	}

	/// <summary>
	/// Returns true, with the owning server's URL, when the channel belongs to a server other than
	/// this one. Any failure, including an unknown channel that makes First throw, is logged and
	/// returns false, so the export then runs locally.
	/// </summary>
	private bool GetServerUrl(Guid channelId, out string serverUrl)
	{
		serverUrl = "";
		try
		{
			var config = _serverProvidingService.ClientDataProvider.GetConfig();

			var cb = config.ChannelsBindings.First(pair => pair.Key == channelId).Value;
			var srcServerId = cb.ServerId;

			var localServerId = _serverProvidingService.SingleServerConfigReader.TryGetServerId();
			
			// получаем конфиг, если канал из другого сервера - переадресация
			serverUrl = config.Servers.First(server=>server.Id == srcServerId).GetServerUrl();

			return srcServerId != localServerId;
		}
		catch (Exception e)
		{
			ServerLogger.LogWarning(this, $"Ошибка при получении URL сервера для перенаправления запроса: {e.Message}");
			return false;
		}
	}
}
