/*
 * Streams a long-lived HTTP response on a background worker, splits it with MainParser and raises
 * an event for each part according to its content type. Start draws a new session id and appends
 * it to Source. The worker waits up to 10 s for OnGetResponse to signal _gotResponse and then
 * reads parts in a loop. A watchdog thread started by the constructor restarts everything when
 * _lastTickCount has not been refreshed for more than 10 s. When the stream ends, TryReconnect
 * stops, waits 2 s and starts again. Events are raised on worker threads.
 */
using System;
using System.IO;
using System.Windows.Resources;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Text;
using System.Globalization;



namespace SolveTro
{
    public class FrameReceiver
    {
        public event EventHandler Started;

        public Guid SessionId;
        /// <summary>
        /// Static, so it is shared by all instances. Activity in any receiver keeps every
        /// instance's watchdog from firing.
        /// </summary>
        private static int _lastTickCount = Environment.TickCount;
        /// <summary>
        /// Reset before each request, set only by a successful OnGetResponse, and waited on by the
        /// worker.
        /// </summary>
        private readonly ManualResetEvent _gotResponse = new ManualResetEvent(false);

        public FrameReceiver()
        {
            try
            {
                // Checks once a second, forever. It also calls the first Start if nobody else does
                // within 10 s of the type loading. An exception ends this thread for good.
                var checker = new Thread(() =>
                    {
                        try
                        {
                            while (true)
                            {
                                Thread.Sleep(1000);
                                if (Environment.TickCount - _lastTickCount > 10000)
                                {
                                    if (_receiveWorker != null)
                                    {
                                        _receiveWorker.CancelAsync();
                                        Stop();
                                        // The old worker must finish before Start replaces
                                        // _receiveWorker and reuses _webRequest and _response.
                                        while (_receiveWorker.IsBusy)
                                        {
                                            Thread.Sleep(100);
                                        }
                                    }
                                    Start();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SLogger.LogException(ex);
                        }
                    });
                checker.Name = "FrameReceiverChecker";
                checker.IsBackground = true;
                checker.Start();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
                Console.WriteLine(ex);
            }
        }

        public Uri Source { get; set; }
        public event FrameReadyEventHandler FrameReady;
        public event GetInfoEventHandler InfoReady;

        public void Start()
        {
            try
            {
                // Each connection gets a fresh session id. Source must already carry a query
                // string, because "&session=" is appended as is.
                SessionId = Guid.NewGuid();
                _lastTickCount = Environment.TickCount;

                _receiveWorker = new BackgroundWorker();
                _receiveWorker.WorkerSupportsCancellation = true;
                _receiveWorker.DoWork += ReceiveWorkerConnectAndStartReceive;
                _lastTickCount = Environment.TickCount;
                // Source is read now, so a later change takes effect only on the next Start.
                _receiveWorker.RunWorkerAsync(Source);
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
                Console.WriteLine(ex);
            } 
        }
        /// <summary>
        /// Closes the response and aborts the request but does not cancel the worker. Callers that
        /// need the worker to stop cancel it separately.
        /// </summary>
        private void Stop()
        {
            try
            {
                if (_response != null)
                    _response.Close(); 
                
                if (_webRequest != null)
                    _webRequest.Abort(); 
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        
        private HttpWebRequest _webRequest;
        private HttpWebResponse _response;
        private BackgroundWorker _receiveWorker;            
        
            
        private void ReceiveWorkerConnectAndStartReceive(object sender, DoWorkEventArgs args)
        {
            //обработчик конекта

            try
            {
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "ConnectAndReceiveThreadStart";

                var uri = args.Argument as Uri;
                _webRequest = (HttpWebRequest)WebRequest.Create(uri + "&session=" + SessionId);
                // Turned off so the response stream can be read while data is still arriving,
                // instead of after it completes.
                _webRequest.AllowReadStreamBuffering = false;
                _response = null;
                _lastTickCount = Environment.TickCount;
                // Reset before the request, so a signal left over from an earlier connection
                // cannot release the wait below.
                _gotResponse.Reset();
                _webRequest.BeginGetResponse(OnGetResponse, _webRequest);
            }
            catch (WebException webEx)
            {
                SLogger.LogException(webEx);
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }


            try
            {
            	_lastTickCount = Environment.TickCount;
                //warning it doesn't throw exception
                if (!_gotResponse.WaitOne(10000))
                {
                    _webRequest.Abort();
                    return;
                }
                // _response was cleared before the request. It stays null if the callback failed
                // after signalling was skipped or raced.
                if (_response == null)
                    return;
                _lastTickCount = Environment.TickCount;
                if (Started != null)
                    Started(this, new EventArgs());

                var responseStream = _response.GetResponseStream();
                _lastTickCount = Environment.TickCount;
                if (!responseStream.CanRead)
                    return;
				
                _lastTickCount = Environment.TickCount;
                ReceiveFramesLoop(responseStream);

            }
            catch(Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Each pass refreshes the tick and then blocks for the next part. A null part or an
        /// exception ends the loop: silently when cancelled, otherwise through a reconnect.
        /// </summary>
        private void ReceiveFramesLoop(object state)
        {
            var stream = state as Stream;
            var parser = new MainParser(stream);

            while (true)
            {
                // Cancellation is seen only between parts, not during a blocking read.
                if (_receiveWorker!=null && _receiveWorker.CancellationPending)
                {
                    Stop();
                    return;
                }

                byte[] bytes = null;
                try
                {
                    _lastTickCount = Environment.TickCount;
                    bytes = parser.GetNextData();
                }
                catch (Exception ex)
                {
                    SLogger.LogException(ex);
                }

                if (bytes == null)
                {
                    if (_receiveWorker != null && _receiveWorker.CancellationPending)
                        return;
                    TryReconnect();
                    return;
                }

                ProcessFrame(parser, bytes);
            }
        }

        /// <summary>
        /// Checked in order: any type containing "audio", then "text/xml" (both ignoring case),
        /// then exactly "text/html", and everything else counts as video. "image/jpeg" goes to
        /// video, and so does "Text/HTML" because the html test is case-sensitive.
        /// </summary>
        private void ProcessFrame(MainParser parser, byte[] bytes)
        {
            if (parser.ContentType.ToLower().Contains("audio"))
            {
                ProcessSoundFrame(parser, bytes);
            }
            else if (parser.ContentType.ToLower().Contains("text/xml"))
            {
                ProcessInfoMessage(parser, bytes);
            }
            else if (parser.ContentType == "text/html")
            {
                ProcessText(parser, bytes);
            }
            else if (parser.ContentType != "text/html")
            {
                ProcessVideoFrame(parser, bytes);
            }
        }

        private void ProcessInfoMessage(MainParser parser, byte[] bytes)
        {
            var strXml = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            Guid qid;
            // Info messages without a parsable QueryId are dropped without an event.
            if (!Guid.TryParse(parser.QueryId, out qid))
                return;

            if (InfoReady != null)
                InfoReady(this, new RawChannelInfoEventArgs { XmlInfo = strXml, QueryId = qid });
        }

        private void ProcessSoundFrame(MainParser parser, byte[] bytes)
        {
            var result = new RawHttpDataWorkerResult
                             {
                                 Data = bytes,
                                 IsArchive = false,
                                 QueryId = new Guid(parser.QueryId),
                                 ContentType = parser.ContentType,
                                 Time = ParseTimestamp(parser),
                                 IsSound = true
                             };

            if (FrameReady != null)
                FrameReady(this, new FrameReadyEventArgs { Data = result });
        }

        private void ProcessVideoFrame(MainParser parser, byte[] bytes)
        {
            var result = new RawHttpDataWorkerResult
                             {
                                 Data = bytes,
                                 IsArchive = false,
                                 QueryId = new Guid(parser.QueryId),
                                 ContentType = parser.ContentType,
                                 Time = ParseTimestamp(parser)
                             };

            if (FrameReady != null)
                FrameReady(this, new FrameReadyEventArgs { Data = result });
        }

        /// <summary>
        /// BinaryTimestamp is preferred. TimeStamp is tried only when the binary field is empty, so
        /// a failed binary parse does not fall back to text. On failure the current UTC time is
        /// used. A parsed text time is marked Local, unlike the UTC fallback.
        /// </summary>
        private static DateTime ParseTimestamp(MainParser parser)
        {
            var time = DateTime.UtcNow;
            var parsed = false;

            if (!string.IsNullOrEmpty(parser.BinaryTimestamp))
            {
                try
                {
                    time = DateTime.FromBinary(long.Parse(parser.BinaryTimestamp));
                    parsed = true;
                }
                catch (Exception ex)
                {
                    SLogger.LogException(ex);
                }
            }
            else if (!string.IsNullOrEmpty(parser.TimeStamp))
            {
                try
                {
                    // Expects day.month.year hour:minute:second, where the hour may have one
                    // digit.
                    time = DateTime.ParseExact(parser.TimeStamp, "dd.MM.yyyy H:mm:ss",
                                               CultureInfo.InvariantCulture.DateTimeFormat,
                                               DateTimeStyles.AssumeLocal | DateTimeStyles.NoCurrentDateDefault);
                    parsed = true;
                }
                catch (Exception ex)
                {
                    SLogger.LogException(ex);
                }
            }

            if (!parsed)
            {
                time = DateTime.UtcNow;
            }
            return time;
        }

        /// <summary>
        /// Only text containing "End of archive" raises an event, with EndOfArchive set and Time
        /// left at its default. Other text is ignored.
        /// </summary>
        private void ProcessText(MainParser parser, byte[] bytes)
        {
            //здесь может быть признак конца архива
            // или в формате 
            // ТС: выберите пожалуйста архив камеры
            // либо как и раньше End of archive

            try
            {
                var text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                if (text.Contains("End of archive"))
                {
                    if (FrameReady != null)
                        FrameReady(this,
                                   new FrameReadyEventArgs
                                       {
                                           Data = new RawHttpDataWorkerResult
                                                      {
                                                          Data = bytes,
                                                          IsArchive = false,
                                                          QueryId =
                                                              new Guid(parser.QueryId),
                                                          EndOfArchive = true,
                                                          ContentType = parser.ContentType
                                                      }
                                       });
                }
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Runs on a callback thread. It signals only after storing a non-null response. Any
        /// failure leaves the event unset, so the worker waits out its 10 s.
        /// </summary>
        private void OnGetResponse(IAsyncResult asyncResult)
        {

            //обработчик получения ответа от запроса
            try
            {
                var req = asyncResult.AsyncState as HttpWebRequest;
                if (req == null)
                    throw new Exception();


                _response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                if (_response == null)
                    throw new Exception();

                _gotResponse.Set();
            }
            catch (WebException webEx)
            {
                SLogger.LogException(webEx);

                // A cancelled request comes from Abort, and in that case any response is left for
                // Stop to handle.
                if (webEx.Status != WebExceptionStatus.RequestCanceled)
                    if (_response != null)
                        _response.Close(); 
            }

            catch (Exception ex)
            {
                if (_response != null)
                    _response.Close();
                
                SLogger.LogException(ex);
            }
        }

        /// <summary>
        /// A separate thread lets the current worker return at once, while the new worker is
        /// created about 2 s later. The tick refresh keeps the watchdog from restarting in the
        /// meantime.
        /// </summary>
        private void TryReconnect()
        {
            SLogger.Log("Lost connection. Trying reconnect.");
            try
            {
                var reconnectThread = new Thread(delegate(object a)
                                   {
                                       try
                                       {
                                           _lastTickCount = Environment.TickCount;
                                           Stop();
                                           Thread.Sleep(2000);
                                           Start();
                                       }
                                       catch (Exception ex)
                                       {
                                           SLogger.LogException(ex);
                                       }
                                   });
                reconnectThread.Name = "Temporary thread";
                reconnectThread.IsBackground = true;
                reconnectThread.Start();
            }
            catch (Exception ex)
            {
                SLogger.LogException(ex);
                Console.WriteLine(ex);
            }
        }
    }




    public partial class FrameReadyEventArgs : EventArgs
    {
        /// <summary>
        /// The received part carried by FrameReady.
        /// </summary>
        public RawHttpDataWorkerResult Data;
    }

    /// <summary>
    /// One received part. Each result built in this receiver sets IsArchive to false.
    /// </summary>
    public class RawHttpDataWorkerResult
    {
        public byte[] Data;
        public bool IsArchive;
        public Guid QueryId;
        public DateTime Time;
        public bool EndOfArchive;

        public bool IsSound;
        public string ContentType;

        /// <summary>
        /// True for exactly "image/jpeg" or for any type containing "I-frame".
        /// </summary>
        public bool IsIndependantFrame()
        {
            return ContentType == "image/jpeg" || ContentType.Contains("I-frame");
        }
    }

    public partial class RawChannelInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Links the XML text to the query it answers, taken from the part's QueryId.
        /// </summary>
        public Guid QueryId;
        public string XmlInfo;
    }
}
