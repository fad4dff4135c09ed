/*
 * Keeps the client's set of video requests to one server and turns them into a single XML query
 * that is POSTed whenever the set changes. Live views are held in CurrentChannels, one-frame
 * stills in AdvancedChannels, and at most one archive playback in _archiveChannel. The public
 * Start, Stop and Update methods edit these under locks and give a channel a fresh QueryId when
 * its parameters change; most of them then schedule a debounced UpdateCameras. UpdateCameras
 * builds the XML from all three sources, creates the FrameReceiver when first needed, and sends
 * the query tagged with the receiver's session id. Frames and info come back through FrameReceiver
 * events and are routed to the views' delegates by QueryId. GetConfigAsync must run first, because
 * it stores the server address and credentials that every later URL is built from.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Threading;
using System.Xml.Serialization;

#endregion

namespace SolveTro
{
    public class CallevelGorizontManager
    {
        /// <summary>
        /// Handed to ConfigLoader as an argument in GetConfigAsync. Handlers must be attached
        /// before that call, because the delegate value current at that moment is what gets passed.
        /// </summary>
        public event ConfigLoadedEventHandler ConfigLoadedEvent;

        #region Fields

        /// <summary>
        /// текущий список  запрошеных камер
        /// </summary>
        public List<CallevelGorizontChannel> CurrentChannels = new List<CallevelGorizontChannel>();

        /// <summary>
        /// текущий список  запрошеных камер
        /// </summary>
        public List<CallevelGorizontChannel> AdvancedChannels = new List<CallevelGorizontChannel>();

        /// <summary>
        /// The only archive playback. StartArchive replaces it, StopArchive clears it, and it is
        /// read or written only under _lockObject.
        /// </summary>
        private CallevelGorizontChannel _archiveChannel;
        
        /// <summary>
        /// Set from the ConfigLoaded event. GetConfigAsync passes ConfigLoader whatever value this
        /// field holds at the time of the call.
        /// </summary>
        public UserGroup UserGroup;

        /// <summary>
        /// доступные камеры от сервера
        /// </summary>
        public List<ChannelDescription> AvailableChannels = new List<ChannelDescription>();
        //доступные события от сервера
        public XmlSecObjectInfo RootSecObject = new XmlSecObjectInfo();

        /// <summary>
        /// Guards _archiveChannel. CurrentChannels and AdvancedChannels are locked on the list
        /// objects themselves instead.
        /// </summary>
        private readonly object _lockObject = new object();
        private string _username;
        private string _password;
        private string _serverUri;
        /// <summary>
        /// Holds the XML body of the latest UpdateCameras call. The write callback reads this field
        /// when it runs, so it writes whatever was stored last.
        /// </summary>
        private string _queryParamsString;

        /// <summary>
        /// Created lazily by the first method that needs a stream, then kept. Its SessionId ties
        /// each update POST to the stream this receiver is reading.
        /// </summary>
        private FrameReceiver _frameReceiver;
        /// <summary>
        /// True from creating the receiver until its first Started event, so that first start sends
        /// no update. Every later Started event resends the request set.
        /// </summary>
        private bool _firstTimeRun;

        /// <summary>
        /// Debounce for UpdateCameras. The first UpdateCamerasWithDelay call starts the timer,
        /// calls made while it runs are ignored, and the tick sends one update covering all
        /// changes. For example, calls at 0, 100 and 400 ms give one POST at about 500 ms.
        /// </summary>
        private readonly DispatcherTimer _delayedUpdateTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 500) };
        /// <summary>
        /// The same 500 ms debounce for archive fragment queries. Only the closure stored last in
        /// _getArchiveFragmentsAsync is run.
        /// </summary>
        private readonly DispatcherTimer _delayedArchiveFragmentsRequestTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 500) };

        /// <summary>
        /// Overwritten by each GetArchiveFragments call. It is always assigned before the timer
        /// starts, so the tick finds it set.
        /// </summary>
        private Action _getArchiveFragmentsAsync;

        #endregion

        #region Constructor

        public CallevelGorizontManager()
        {
            // DispatcherTimer ticks run on the dispatcher of the thread that built this object, so
            // debounced updates start there. Stopping the timer after the work lets the next
            // UpdateCamerasWithDelay call start it again.
            _delayedUpdateTimer.Tick += (o, e) => { UpdateCameras(); _delayedUpdateTimer.Stop(); };
            _delayedArchiveFragmentsRequestTimer.Tick += (o, e) =>
                                                         {
                                                             // Runs the last request stored before the tick.
                                                             // Earlier requests made within the same 500 ms
                                                             // window are simply replaced.
                                                             _getArchiveFragmentsAsync();
                                                             _delayedArchiveFragmentsRequestTimer.Stop();
                                                         };
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Stores the credentials and server URI for all later requests, then starts ConfigLoader
        /// filling AvailableChannels and RootSecObject.
        /// </summary>
        public void GetConfigAsync(string serveraddress, string port, string username, string password)
        {
            _username = username;
            _password = password;
            _serverUri = string.Format("http://{0}:{1}", serveraddress, port);

            ConfigLoader.GetConfigAsync(serveraddress, port, username, password, ConfigLoadedEvent,
                                        AvailableChannels, RootSecObject, UserGroup);

            // Removing before adding keeps a single subscription when GetConfigAsync is called
            // more than once.
            ConfigLoader.ConfigLoaded -= ConfigLoader_ConfigLoaded;
            ConfigLoader.ConfigLoaded += ConfigLoader_ConfigLoaded;

        }

        private void ConfigLoader_ConfigLoaded(object source, ConfigLoadedEventArgs arg)
        {
            // Each GetConfigAsync subscription therefore takes the user group from one load only.
            UserGroup = arg.UserGroup;
            //фтопку отписываемся
            ConfigLoader.ConfigLoaded -= ConfigLoader_ConfigLoaded;
        }



        /// <summary>
        /// Builds the whole request set: a video entry and an info entry per live view, then the
        /// archive entry, then the one-frame entries. Views that share a QueryId yield one video
        /// entry, so the server sends one stream and SetRtFrame fans it out to every view holding
        /// that id. Each source is locked only while it is read.
        /// </summary>
        private string CreateQueryParams()
        {
            List<DataQueryChannelParams> queriedchannels = new List<DataQueryChannelParams>();
            lock (CurrentChannels)
            {
                foreach (CallevelGorizontChannel currentChannel in CurrentChannels)
                {

                    // Goes first so the duplicate check in AddVideoToQueriedChannels sees video
                    // entries from earlier channels in this loop.
                    AddVideoToQueriedChannels(queriedchannels, currentChannel);

                    AddInfoToQueriedChannels(queriedchannels, currentChannel);

                }
            }

            DataQueryParams queryparams = new DataQueryParams { QueryCameras = queriedchannels };


            // одновременно только один архив может показываться
            lock (_lockObject)
            {
                // The stored params are used as they are, so a rebuilt query asks for the
                // starttime that TrySendArchiveFrame last saved, not the original start.
                if (_archiveChannel != null)
                    queryparams.QueryCameras.Add(_archiveChannel.Queryparams);
            }


            //добавляем продвинутые запросы
            lock (AdvancedChannels)
            {
                // One-frame entries always carry their own fresh QueryIds, so they are never
                // merged with live entries.
                queriedchannels.AddRange(AdvancedChannels.Select(advancedChannel => advancedChannel.Queryparams));
            }

            //передаем в сервер;
            XmlSerializer xmls = new XmlSerializer(typeof(DataQueryParams));
            StringWriter sw = new StringWriter();
            xmls.Serialize(sw, queryparams);
            return sw.ToString();
        }

        // добавляем запрос на видео в текущие запросы
        private static void AddVideoToQueriedChannels(List<DataQueryChannelParams> queriedchannels, CallevelGorizontChannel currentChannel)
        {
            // A match means an earlier channel with the same QueryId already added the video
            // entry. This channel then keeps its older Queryparams and gets frames through the
            // shared id.
            DataQueryChannelParams existingquery = queriedchannels.FirstOrDefault(c => c.QueryId == currentChannel.QueryId);
            
            if (existingquery == null)// этого запроса еще нет- можно добавлять
            {
                Guid queryId = currentChannel.QueryId;

                // Numbers are sent as invariant strings and flags as text. For example, a 640x480
                // view at 0 fps, not full screen, without sound gives resolutionx "640",
                // resolutiony "480", fps "0", fullscreen "" and sound "off"; rawh264 is the
                // lowercased bool, "true" or "false".
                DataQueryChannelParams queryparms = new DataQueryChannelParams
                {
                    ChannelId = currentChannel.ChannelId,
                    QueryId = queryId,

                    resolutionx = currentChannel.Width.ToString(CultureInfo.InvariantCulture),
                    resolutiony = currentChannel.Height.ToString(CultureInfo.InvariantCulture),
                    fullscreen = currentChannel.FullScreen ? "on" : "",
                    fps = currentChannel.Fps.ToString(CultureInfo.InvariantCulture),

                    IsArchive = false,

                    rawh264 = currentChannel.Description.RequestH264().ToString().ToLower(),
                    //сound
                    sound = currentChannel.RequestSound ? "on" : "off",
                    soundformat = "g711u",


                };

                // если камера требует включения альтернативного потока - включаем
                if (currentChannel.Description.RequestAlternativeStream())
                {
                    // The streamtype field is set only in this case; otherwise it is left at its
                    // default.
                    queryparms.streamtype = "alternative";
                }


                //сохраняем запрос для возможности проверки в дальнейшем
                currentChannel.Queryparams = queryparms;
                // Queryparams is stored on the channel only when this channel creates the entry.
                queriedchannels.Add(queryparms);
            }

        }

        // для события - запрос - запись не видео с сервера, а инфы по событиям
        private static void AddInfoToQueriedChannels(List<DataQueryChannelParams> queriedchannels, CallevelGorizontChannel currentChannel)
        {
            // Every live view gets an info entry under its InfoQueryId, with no duplicate check.
            // frameReceiver_InfoReady uses that id to find the view.
            DataQueryChannelParams queryparms = new DataQueryChannelParams
            {
                ChannelId = currentChannel.ChannelId,
                QueryId = currentChannel.InfoQueryId,
                isinfochannel = "true",
            };
            queriedchannels.Add(queryparms);
        }

        /// <summary>
        /// Sends the current request set. It makes sure a FrameReceiver exists, POSTs the XML to
        /// /data with update=1 and the receiver's session id, and continues asynchronously in
        /// OngetUpdateRequestStream and UpdateResponseReady. Errors here and in both callbacks are
        /// logged, not thrown.
        /// </summary>
        public void UpdateCameras()
        {
            try
            {
                CreateQueryParams();

                if (_frameReceiver == null)
                {
                    CreateFrameReciever();
                }

                // If the receiver's constructor threw, the field is still null and there is no
                // session to address, so nothing is sent.
                if (_frameReceiver == null)
                    return;

                // Credentials are escaped, and null ones become empty, so characters such as & or
                // = in a password cannot split the query string.
                string input = string.Format("{0}/data?login={1}&password={2}&update=1&session={3}",
                                  _serverUri, Uri.EscapeDataString(_username ?? string.Empty), Uri.EscapeDataString(_password ?? string.Empty), _frameReceiver.SessionId);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(input);
                

                request.Method = "POST";

                // Stored in the field because OngetUpdateRequestStream has only the request as its
                // state and reads the body from here.
                _queryParamsString = CreateQueryParams();
                request.ContentLength = _queryParamsString.Length;


                // Begin the Get Request Stream operation
                request.BeginGetRequestStream(OngetUpdateRequestStream, request);
            }
            catch (Exception e)
            {
                SLogger.LogException(e);
            }
        }

        public void UpdateCamerasWithDelay()
        {
            // Does nothing while a tick is pending, which is what merges bursts of changes into
            // one POST.
            if (!_delayedUpdateTimer.IsEnabled) _delayedUpdateTimer.Start();

        }

        /// <summary>
        /// Runs as the request-stream callback. Closing the writer ends the request body, which
        /// HttpWebRequest needs before the response can be requested.
        /// </summary>
        private void OngetUpdateRequestStream(IAsyncResult result)
        {
            try
            {
                // End the operation
                WebRequest request = result.AsyncState as WebRequest;
                if (request != null)
                {
                    Stream postStream = request.EndGetRequestStream(result);
                    StreamWriter sw = new StreamWriter(postStream);
                    sw.Write(_queryParamsString);
                    sw.Flush();
                    sw.Close();

                    // The response is only ended and closed in UpdateResponseReady; its content is
                    // not read.
                    request.BeginGetResponse(UpdateResponseReady, request);
                }
            }
            catch (Exception e)
            {
                SLogger.LogException(e);
            }
        }

        /// <summary>
        /// The answer carries nothing the client needs, but it must be ended and closed: an open
        /// answer keeps its connection, and with the data stream holding another one, later
        /// updates would wait for a free connection for ever.
        /// </summary>
        private void UpdateResponseReady(IAsyncResult asyncResult)
        {
            try
            {
                var request = (WebRequest)asyncResult.AsyncState;
                request.EndGetResponse(asyncResult).Close();
            }
            catch (Exception e)
            {
                SLogger.LogException(e);
            }
        }

        private void frameReceiver_Started(object sender, EventArgs args)
        {
            // Skips the first start, when the flag is still true from CreateFrameReciever, and
            // then clears it. On every later start the receiver has a new session, so the request
            // set is resent to it.
            if (!_firstTimeRun)
            {
                UpdateCameras();
            }
            else
            {
                _firstTimeRun = false;
            }
        }

        /// <summary>
        /// выделяется в отдельный метод для реализации на разных потоках
        /// </summary>
        private void CreateFrameReciever()
        {
            try
            {
                // Handlers are attached before Start so the new receiver cannot raise an event
                // unseen. The stream URL carries only the credentials; the request set travels
                // separately through UpdateCameras with this receiver's session id.
                _frameReceiver = new FrameReceiver();
                _firstTimeRun = true;
                _frameReceiver.FrameReady += frameReceiver_FrameReady;
                _frameReceiver.Started += frameReceiver_Started;
                _frameReceiver.InfoReady += frameReceiver_InfoReady;


                _frameReceiver.Source = new Uri(string.Format("{0}/data?login={1}&password={2}",
                                                              _serverUri, Uri.EscapeDataString(_username ?? string.Empty), Uri.EscapeDataString(_password ?? string.Empty)));

                // If Start throws, the receiver is already assigned, so later calls do not try to
                // create another one.
                _frameReceiver.Start();
            }
            catch (Exception e)
            {
                SLogger.LogException(e);
            }
        }

        /// <summary>
        /// Registers a live view and makes sure the receiver exists. It schedules an update only
        /// through RequestAdvancedOneFrame, which it calls for H264 cameras. An existing view on
        /// the same camera with the same full-screen flag, whose width, height and fps match, lends
        /// its QueryId so both share one stream; a 0 in the request matches any value. For example,
        /// an existing 640x480 view and a request with width 0 share an id, while a 320x240 request
        /// gets a new one.
        /// </summary>
        public void StartCamera(Guid channelId, SetPictureHandler setPicture, SetInfoHandler setInfo, SetSoundFrameHandler setSound = null, int width = 0, int height = 0, bool isFullScreen = false, int fps = 0)
        {
            try
            {
                // Lock order here is CurrentChannels, then AdvancedChannels inside
                // RequestAdvancedOneFrame.
                lock (CurrentChannels)
                {
                    //ищем запрашиваемый канал в текущих запросах
                    CallevelGorizontChannel ch = new CallevelGorizontChannel { ChannelId = channelId, SetPicture = setPicture, SetInfo = setInfo, SetSoundFrame = setSound};
                    
                    //ищем точь-в-точь такой же запрос на видео-поток, чтобы не дублировать
                    CallevelGorizontChannel existing = CurrentChannels.FirstOrDefault(c => c.ChannelId == ch.ChannelId && (c.Width == width || width == 0) && (c.Height == height || height == 0) && (c.Fps == fps || fps == 0) && c.FullScreen == isFullScreen);

                    if (width > 0)
                        ch.Width = width;
                    if (height > 0)
                        ch.Height = height;
                    ch.QueryId = existing != null ? existing.QueryId : Guid.NewGuid();
                    // An fps of 0 is stored as given; only a negative value leaves the channel's
                    // default.
                    if (fps >= 0)
                        ch.Fps = fps;
                    ch.FullScreen = isFullScreen;

                    ch.Description = AvailableChannels.FirstOrDefault(c => c.Id == channelId);
                    // For an unknown camera nothing is added, and the return skips creating the
                    // receiver.
                    if (ch.Description == null)//нет у нас такой камеры - уходим
                        return;
                    CurrentChannels.Add(ch);
                    // For H264 cameras a separate one-frame request with rawh264 "false" is added
                    // so the view gets a picture right away. StopCamera removes it again through
                    // StopAdvancedChannel.
                    if (ch.Description.RequestH264())
                    {
                        RequestAdvancedOneFrame(channelId, setPicture);
                    }

                }
                if (_frameReceiver == null)
                {
                    CreateFrameReciever();
                }
            }
            catch (Exception e)
            {

                SLogger.LogException(e);
                Console.WriteLine(e);
            }

        }


        /// <summary>
        /// Each call replaces the pending closure, and the timer runs only the last one, 500 ms
        /// after the first call. Handlers from replaced calls are never invoked from here. The
        /// server URI and credentials are read when the closure runs, not when it is stored.
        /// </summary>
        public void GetArchiveFragments(Guid channelId, GotArchiveFragmentsEventHandler gotArchiveFragmentsEventHandler, DateTime fromTime, DateTime toTime)
        {
            _getArchiveFragmentsAsync = () => ArchiveFragmentsRequest.GetArchiveFragmentsAsync(_serverUri,
                                                                _username,
                                                                _password,
                                                                channelId,
                                                                fromTime,
                                                                toTime,
                                                                gotArchiveFragmentsEventHandler);

            if (!_delayedArchiveFragmentsRequestTimer.IsEnabled) _delayedArchiveFragmentsRequestTimer.Start();
        }

        /// <summary>
        /// запрос одной архивной камеры
        /// </summary>
        /// <param name="channelId">id камеры</param>
        /// <param name="speed">скорость воспроизведения</param>
        /// <param name="setPicture">делегат установки картинки</param>
        /// <param name="startTime">время начала, с точностью до мс</param>
        /// <param name="isForward">направление - вперед</param>
        public void StartArchive(Guid channelId, SetPictureHandler setPicture, SetSoundFrameHandler setSound, DateTime startTime, double speed = 1, bool isForward = true, bool oneFrameOnly = false, int width = 0, int height = 0, bool soundOn = false)
        {


            try
            {
                // The whole body runs under _lockObject, so frame routing and query building see
                // either the old archive channel or the complete new one.
                lock (_lockObject)
                {
                    ChannelDescription cd = AvailableChannels.FirstOrDefault(c => c.Id == channelId);
                    if (cd == null)
                        return;

                    //запрос один на всех, может быть одновременно только одна архивная камера

                    DataQueryChannelParams queryparms = new DataQueryChannelParams
                    {
                        ChannelId = channelId,
                        IsArchive = true,

                        isforward = isForward.ToString(CultureInfo.InvariantCulture).ToLower(),
                        QueryId = Guid.NewGuid(),
                        starttime = startTime.ToString("dd.MM.yyyy H:mm:ss.fff", CultureInfo.InvariantCulture),
                        speed = speed.ToString(CultureInfo.InvariantCulture),


                        oneframeonly = oneFrameOnly ? "true" : string.Empty,
                        // при получении только одного кадра- остальное бессмысленно
                        fullscreen = "on",


                        // requests (raw) h264 stream or jpg frames (depends on camera support)
                        // it is true if only the channel supports it, and is not only screenshoting
                        rawh264 = (cd.RequestH264() && !oneFrameOnly).ToString().ToLower(),
                        //сound
                        sound = oneFrameOnly == false && soundOn ? "on" : "",
                        soundformat = "g711u",



                    };

                    // A width or height of 0 leaves the field unset rather than sending "0",
                    // unlike RequestAdvancedOneFrame.
                    if (width > 0) queryparms.resolutionx = width.ToString(CultureInfo.InvariantCulture);
                    if (height > 0) queryparms.resolutiony = height.ToString(CultureInfo.InvariantCulture);

                    //создаем канал для архива и сохраняем (один, не больше)
                    CallevelGorizontChannel ch = new CallevelGorizontChannel
                    {
                        ChannelId = channelId,
                        SetPicture = setPicture,
                        QueryId = queryparms.QueryId,
                        Queryparams = queryparms,
                        Description = cd,
                        SetSoundFrame = setSound,
                    };

                    // Replaces any earlier archive request. Frames still arriving under the old
                    // QueryId then match no list and are dropped.
                    _archiveChannel = ch;

                    //если камера работает в режиме H264 вообще и этот запрос на вида на один адр- запрашиваем стоп-кадр на немедленное отображение вне очереди.
                    if (cd.RequestH264() && oneFrameOnly == false)
                    {
                        RequestAdvancedOneFrame(channelId,
                                                setPicture,
                                                startTime,
                                                speed,
                                                isForward, width, height);
                    }

                    // Called while _lockObject is held. It only starts the timer, so the POST
                    // itself happens later on the dispatcher.
                    UpdateCamerasWithDelay();

                }
            }
            catch (Exception e)
            {
                SLogger.LogException(e);
            }



        }

        /// <summary>
        /// запрос одного кадра
        /// </summary>
        /// <param name="channelId">id камеры</param>
        /// <param name="startTime">Время, для архива</param>
        /// <param name="speed">скорость воспроизведения</param>
        /// <param name="setPicture">делегат установки картинки</param>
        private void RequestAdvancedOneFrame(Guid channelId, SetPictureHandler setPicture, DateTime? startTime = null, double speed = 1, bool isForward = true, int width = 0, int height = 0)
        {
            // Every call adds a new entry with a fresh QueryId. Repeated calls therefore
            // accumulate until StopAdvancedChannel removes them one at a time.
            try
            {
                lock (AdvancedChannels)
                {
                    //ищем запрашиваемый канал в текущих запросах
                    CallevelGorizontChannel ch = new CallevelGorizontChannel
                                                {
                                                    ChannelId = channelId,
                                                    SetPicture = setPicture,
                                                    QueryId = Guid.NewGuid()
                                                };


                    if (width > 0)
                        ch.Width = width;
                    if (height > 0)
                        ch.Height = height;


                    // создаем неповторяющийся запрос
                    ch.Queryparams = new DataQueryChannelParams
                                         {
                                             ChannelId = channelId,

                                             //стоп-кадр на архив берется, только если указано время. если не указано- берется на текущее мнгновение.
                                             IsArchive = startTime != null,

                                             isforward = isForward.ToString().ToLower(),
                                             fps = "4",
                                             QueryId = ch.QueryId,
                                             starttime = startTime.HasValue?startTime.Value.ToString("dd.MM.yyyy H:mm:ss.fff", CultureInfo.InvariantCulture):"",
                                             speed = speed.ToString(CultureInfo.InvariantCulture),

                                             // возвращаем только один кадр
                                             oneframeonly = "true",
                                             fullscreen = "off",
                                             rawh264 = "false",
                                             resolutionx = width.ToString(CultureInfo.InvariantCulture),
                                             resolutiony = height.ToString(CultureInfo.InvariantCulture)
                                         };





                    // May be null for an unknown camera; the entry is added anyway.
                    ch.Description = AvailableChannels.FirstOrDefault(c => c.Id == channelId);
                    //сохраняем запрос в списке продвинутых.
                    //all channels are advanced, if there is no adv channel, it is also available in main processing
                    AdvancedChannels.Add(ch);

                }

                if (_frameReceiver == null)
                {
                    CreateFrameReciever();
                }
                UpdateCamerasWithDelay();
            }
            catch (Exception e)
            {

                SLogger.LogException(e);
                Console.WriteLine(e);
            }



        }

        /// <summary>
        /// Остановка "продвинутого" запроса.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="setPicture"></param>
        public void StopAdvancedChannel(Guid channelId, SetPictureHandler setPicture)
        {
            try
            {
                lock (AdvancedChannels)
                {
                    // The delegate is matched by equality, not by invocation list as StopCamera
                    // does, and only the first match is removed. With no match, Remove gets null
                    // and changes nothing, but an update is still scheduled.
                    CallevelGorizontChannel ch = AdvancedChannels.FirstOrDefault(c => c.ChannelId == channelId && c.SetPicture == setPicture);
                    AdvancedChannels.Remove(ch);
                }
                // Creating the receiver here means a stop can still start the stream when none
                // exists yet.
                if (_frameReceiver == null)
                {
                    CreateFrameReciever();
                }
                UpdateCamerasWithDelay();


            }
            catch (Exception e)
            {

                SLogger.LogException(e);
            }

        }


        public void ChangeH264ToMjpeg(Guid channelId, SetPictureHandler setPicture = null, int width = 0, int height = 0)
        {
            try
            {
                lock (AvailableChannels)
                {
                    // Views hold this same description object in Description, so the flag set
                    // below is seen through each of them on the next query build.
                    var channel = AvailableChannels.FirstOrDefault(c => c.Id == channelId); //ищем интересующую камеру в доступных, т.е. с сервера

                    // This return leaves the whole method, so no update is scheduled for an
                    // unknown camera.
                    if (channel == null) return;

                    channel.DisableH264 = true;
                    // отменяем H264
                }
                lock (CurrentChannels)
                {
                    //по всем запросам с камеры генерируем обновление prev4289:- меняем guid камеры, вследствии этого запрос заставит сервер пересоздавать запрос(c)
                    var chs = CurrentChannels.Where(c => c.Description.Id == channelId);
                    foreach (var c in chs)
                    {
                        // Each view gets its own new id, so views of this camera that shared one
                        // stream now get separate streams.
                        c.QueryId = Guid.NewGuid();
                    }

                }
            }
            catch (Exception e)
            {

                SLogger.LogException(e);
            }
            // Sits outside the try, so it also runs after an exception has been logged.
            UpdateCamerasWithDelay();

        }

        public void UpdateCameraResolution(Guid channelId, SetPictureHandler setPicture, int width = 0, int height = 0)
        {

            try
            {
                lock (CurrentChannels)
                {
                    // The Description of a stored view is never null, because StartCamera returns
                    // before adding one without a description. The view is found by camera and by
                    // setPicture appearing in its delegate's invocation list.
                    CallevelGorizontChannel ch = CurrentChannels.FirstOrDefault(c => c.Description.Id == channelId && c.SetPicture.GetInvocationList().Contains(setPicture));

                    if (ch == null) return;
                    // No update is scheduled here; the new size and id take effect with the next
                    // UpdateCameras. A width or height of 0 is stored and sent as "0".
                    ch.QueryId = Guid.NewGuid();
                    ch.Width = width;
                    ch.Height = height;
                }
            }
            catch (Exception e)
            {

                SLogger.LogException(e);
            }


        }

        public void UpdateFpsOnAllCamers(int fps)
        {
            try
            {
                lock (CurrentChannels)
                {
                    foreach (CallevelGorizontChannel ch in CurrentChannels)
                    {
                        // Every view gets its own fresh id, so views that shared a stream stop
                        // sharing it after this call.
                        ch.QueryId = Guid.NewGuid();
                        ch.Fps = fps;
                    }
                }
                UpdateCamerasWithDelay();
            }
            catch (Exception e)
            {

                SLogger.LogException(e);
            }
        }

        public void SwitchSoundOnCamera(Guid channelId, SetPictureHandler setPicture, bool soundOn)
        {
            try
            {
                lock (CurrentChannels)
                {
                    CallevelGorizontChannel ch = CurrentChannels.FirstOrDefault(c => c.Description.Id == channelId && c.SetPicture.GetInvocationList().Contains(setPicture));

                    if (ch == null) return;
                    // The new id makes AddVideoToQueriedChannels build a fresh entry that carries
                    // the new sound flag.
                    ch.QueryId = Guid.NewGuid();
                    ch.RequestSound = soundOn;
                    UpdateCamerasWithDelay();
                }
            }
            catch (Exception e)
            {

                SLogger.LogException(e);
            }


        }

        public void StopCamera(Guid channelId, SetPictureHandler setPicture)
        {
            try
            {
                lock (CurrentChannels)
                {
                    CallevelGorizontChannel ch = CurrentChannels.FirstOrDefault(c => c.Description.Id == channelId && c.SetPicture.GetInvocationList().Contains(setPicture));
                    if (ch == null) return;
                    // The delegates are cleared under the lock that SetRtFrame takes, so no frame
                    // reaches the view afterwards and its handlers are no longer referenced from
                    // here.
                    ch.SetPicture = null;
                    ch.SetInfo = null;
                    ch.SetSoundFrame = null;
                    CurrentChannels.Remove(ch);
                }
                // Also removes the still that StartCamera added for H264 cameras, and schedules
                // the update that drops this view from the server query.
                StopAdvancedChannel(channelId, setPicture);

            }
            catch (Exception e)
            {

                SLogger.LogException(e);
            }
        }

        /// <summary>
        /// "Останавливает" архив- делает все камеры живыми, останавливает запрос видеоархива с одной (!) камеры.
        /// </summary>
        public void StopArchive(Guid channelId, SetPictureHandler setPicture)
        {
            lock (_lockObject)
            {
                try
                {
                    // The archive is cleared only for the same camera and a picture delegate that
                    // appears in its invocation list. A stop from another view leaves the playback
                    // running.
                    if (_archiveChannel != null && _archiveChannel.ChannelId == channelId &&
                        _archiveChannel.SetPicture.GetInvocationList().Contains(setPicture))
                    {
                        _archiveChannel.SetPicture = null;
                        _archiveChannel = null;
                    }
                }
                catch (Exception e)
                {
                    SLogger.LogException(e);
                }
            }
            // Runs whether or not the archive matched. It removes a still with this delegate and
            // schedules the update that drops the archive entry.
            StopAdvancedChannel(channelId, setPicture);

        }

        #endregion
        #region Private methods

        /// <summary>
        /// Обработчик полученного кадра с сервера
        /// </summary>
        private void frameReceiver_FrameReady(object sender, FrameReadyEventArgs args)
        {
            try
            {
                // Routing order is end-of-archive signal, then archive frame, then live and
                // one-frame views. The first two consume the frame when they handle it.
                Guid queryid = args.Data.QueryId; // id запроса, вернувшегося с кадром
                // обработка архива

                CallevelGorizontChannel aChannel;

                lock (_lockObject)
                {
                    // One snapshot is used for both archive checks, so StartArchive or StopArchive
                    // running meanwhile cannot give them different channels.
                    aChannel = _archiveChannel;
                }

                if (CheckEndOfArchive(args, aChannel))
                {
                    return;
                }



                if (TrySendArchiveFrame(args, aChannel))
                {
                    return;
                }



                // Both lists are checked without returning in between. One-frame ids are always
                // fresh Guids, so a frame normally matches only one of them.
                SetRtFrame(args, queryid);


                SetAdvancedFrame(args, queryid);


            }
            catch (Exception e)
            {
                SLogger.LogException(e);
            }

        }

        private void SetAdvancedFrame(FrameReadyEventArgs args, Guid queryid)
        {
            lock (AdvancedChannels)
            {

                foreach (CallevelGorizontChannel advCh in AdvancedChannels)
                {
                    // Sound and picture are not told apart here; every matching one-frame entry
                    // gets the data as a picture.
                    if (advCh != null && advCh.SetPicture != null && advCh.QueryId == queryid)
                    {
                        advCh.SetPicture(new FrameInfo
                        {
                            Frame = args.Data.Data,
                            TimeStamp = args.Data.Time,
                            ContentType = args.Data.ContentType
                        });
                    }
                }
            }

        }


        private void SetRtFrame(FrameReadyEventArgs args, Guid queryid)
        {
            lock (CurrentChannels)
            {
                List<CallevelGorizontChannel> camlist = CurrentChannels;
                // Every view sharing the QueryId gets the frame; this is the fan-out of a merged
                // stream. The delegates are called while the lock is held.
                IEnumerable<CallevelGorizontChannel> chs = camlist.Where(c => c.QueryId == queryid);
                //обрабатываем подходящие запросы
                foreach (CallevelGorizontChannel ch in chs)
                {
                    if (ch != null && ch.SetPicture != null)
                    {
                        // делегат установки картинки в wpf
                        if (args.Data.IsSound)
                        {
                            AudioCodec audioCodec;
                            // Drops the first five characters of the content type and parses the
                            // rest as an AudioCodec name, ignoring case; a failed parse gives
                            // Unknown. A content type shorter than five characters throws, and
                            // frameReceiver_FrameReady logs it and drops the frame.
                            if (!Enum.TryParse(args.Data.ContentType.Substring(5), true, out audioCodec)) audioCodec = AudioCodec.Unknown;

                            SoundFrameInfo spi = new SoundFrameInfo
                            {
                                Frame = args.Data.Data,
                                TimeStamp = args.Data.Time,
                                ContentType = args.Data.ContentType,
                                SoundFormat = audioCodec
                            };

                            // A sound frame still needs SetPicture to be set to get this far;
                            // otherwise it is skipped.
                            if (ch.SetSoundFrame != null) ch.SetSoundFrame(spi);
                        }
                        else
                        {
                            ch.SetPicture(GetFrameInfo(args.Data));
                        }

                    }
                }
            }

        }

        private static FrameInfo GetFrameInfo(RawHttpDataWorkerResult data)
        {
            return new FrameInfo
            {
                Frame = data.Data,
                TimeStamp = data.Time,
                ContentType = data.ContentType
            };
        }

        /// <summary>
        /// Returns true for any frame carrying the archive id while a picture handler is set. That
        /// includes sound frames when no sound handler is set, so such frames are consumed without
        /// being delivered.
        /// </summary>
        private static bool TrySendArchiveFrame(FrameReadyEventArgs args, CallevelGorizontChannel aChannel)
        {
            Guid queryid = args.Data.QueryId;
            // если запрос - архив
            if (aChannel != null && aChannel.QueryId == queryid && aChannel.SetPicture != null)
            {
                if (args.Data.IsSound)
                {
                    AudioCodec audioCodec;
                    if (!Enum.TryParse(args.Data.ContentType.Substring(5), true, out audioCodec)) audioCodec = AudioCodec.Unknown;

                    SoundFrameInfo spi = new SoundFrameInfo
                    {
                        Frame = args.Data.Data,
                        TimeStamp = args.Data.Time,
                        ContentType = args.Data.ContentType,
                        SoundFormat = audioCodec
                    };

                    if (aChannel.SetSoundFrame != null)
                        aChannel.SetSoundFrame(spi);
                }
                else
                {
                    aChannel.SetPicture(GetFrameInfo(args.Data));
                    // при запросе в архив возвращается таймштамп- сохраняем в запрос. так- как сервер не сохраняет предыдущий запрос- именно по поставленному таймштампу- для формирования корректного запроса.
                    aChannel.Queryparams.starttime = args.Data.Time.ToString("dd.MM.yyyy H:mm:ss.fff", CultureInfo.InvariantCulture);

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any frame flagged EndOfArchive ends the playback when the archive channel has a picture
        /// handler, whatever its QueryId. Otherwise it falls through to normal routing.
        /// </summary>
        private static bool CheckEndOfArchive(FrameReadyEventArgs args, CallevelGorizontChannel aChannel)
        {
            //есть сигнал окончания видео
            if (args.Data.EndOfArchive && aChannel != null)
            {
                SetPictureHandler setPicture = aChannel.SetPicture;
                if (setPicture != null)
                {
                    setPicture(new FrameInfo { EndOfArchive = true });
                    return true;
                }
            }
            return false;
        }

        #region Events

        private void frameReceiver_InfoReady(object source, RawChannelInfoEventArgs args)
        {
            CallevelGorizontChannel ch;
            lock (CurrentChannels)
            {
                // Only the first view with this info id is used. Its delegate is called outside
                // the lock, so a handler that takes CurrentChannels cannot deadlock here.
                ch = CurrentChannels.FirstOrDefault(c => c.InfoQueryId == args.QueryId);
            }
            if (ch == null) return;

            if (ch.SetInfo != null)
            {
                ch.SetInfo(args.XmlInfo);
            }
        }
        #endregion

        #endregion
    }



}
