/*
 * Defines a host plugin that registers an external event type and its processor, and keeps
 * serializable settings plus a view model for filtering log messages by type. Initialize registers
 * BeltaNoEvent and BeltaNoEventProcessor with the host, then stores a logger in a static property
 * that all instances share. BeltaNoEvent copies one LogMessage into numbered fields and formats
 * them as a one-line text description. The settings classes use OptionalField and OnDeserialized
 * hooks so that data saved without some fields still loads with usable defaults.
 * MessageTypeFilterViewModel must load types and subtypes from the network service before
 * BuildTree does anything, and GetSettings reads back whatever the tree builder passed to
 * BuildTree now holds.
 */
namespace MiteNo
{
    using Gardalor;
    using Gardalor.Events;
    using Gardalor.RealTimeFrameProviding;
    using GUISDK;
    using GUISDK.Helpers;
    using Localization;
    using Strings = Localization.Strings;
    using CalraTec;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using SyteLin.BeltaNo.DAL.Entities.Entity.Log;
    using BeltaNoEventType = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType;
    using BeltaNoEventSubType = SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType;

    [Guid("D66FFF77-E1E8-4F3E-9B3B-7BF1489CC34D")]
    [PluginHasSettings]
    [PluginGUILocalizedName("Plugins.Integration.BeltaNo.PluginName")]
    public class MiteNoDefenition : IPlugin
    {
        /// <summary>
        /// Static, so every plugin instance shares one logger; it stays null until Initialize
        /// assigns it.
        /// </summary>
        static IMcLogger _logger;

        public Guid Id
        {
            get { return new Guid("AF069107-4946-4333-92E6-80DDE1A29DB8"); }
        }

        public string Name
        {
            get { return "Plugins.Integration.BeltaNo.PluginName"; }
        }

        public string Manufacturer
        {
            get { return "LTVGORIZONT SDK"; }
        }

        public static IMcLogger Logger
        {
            get { return _logger; }
            set { _logger = value; }
        }

        /// <summary>
        /// The event type and its processor are registered before the logger is assigned, so
        /// anything that logs through Logger during those two registrations sees the previous
        /// value, which is null on the first call.
        /// </summary>
        public void Initialize(IPluginHost host)
        {
            host.RegisterExternalEvent(typeof(BeltaNoEvent));
            host.RegisterEventProcessor(typeof(BeltaNoEventProcessor));
            Logger = host.GetLogManager().GetLogger("BeltaNo");
        }
    }

    /// <summary>
    /// Marks the event as saveable in special mode under the "beltanoevents" name and places it
    /// under the server branch of the event tree.
    /// </summary>
    [Guid("9D2FCE03-04AD-4BC4-B267-7B88ADBD175A")]
    [Serializable]
    [EventSaveable(EventSaveMode.Special, "beltanoevents", EventGenerationFrequency.Low)]
    [EventLocalizedName("Plugins.Integration.BeltaNo.Event.EventName")]
    [EventTreePath("EventTree.Server", "EventTree.ServerEvents")]
    class BeltaNoEvent : RawEvent
    {
        #region Поля события

        /// <summary>
        /// The numbers in EventFieldSaveableOrScenariesUsable give each field's position, 0 to 12.
        /// Saved events in "beltanoevents" and scenarios refer to fields by these, so existing
        /// numbers must not be reused or reordered.
        /// </summary>
        [EventEnumDescriptionForIntField(typeof(BeltaNoEventType))]
        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EventType")]
        [EventFieldSaveableOrScenariesUsable(0, false, true)]
        readonly int EventType;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.DriverName")]
        [EventFieldSaveableOrScenariesUsable(1, false, true)]
        readonly string DriverName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EmployeeGroupFullName")]
        [EventFieldSaveableOrScenariesUsable(2, false, true)]
        string EmployeeGroupFullName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EmployeeGroupName")]
        [EventFieldSaveableOrScenariesUsable(3, false, true)]
        readonly string EmployeeGroupName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.Message")]
        [EventFieldSaveableOrScenariesUsable(4, false, true)]
        readonly string Message;

        [EventEnumDescriptionForIntField(typeof(BeltaNoEventSubType))]
        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EventSubType")]
        [EventFieldSaveableOrScenariesUsable(5, false, true)]
        readonly int EventSubType;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EmployeeFirstName")]
        [EventFieldSaveableOrScenariesUsable(6, false, true)]
        readonly string EmployeeFirstName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EmployeeSecondName")]
        [EventFieldSaveableOrScenariesUsable(7, false, true)]
        readonly string EmployeeSecondName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EmployeeLastName")]
        [EventFieldSaveableOrScenariesUsable(8, false, true)]
        readonly string EmployeeLastName;

        /// <summary>
        /// Unlike the other fields, this one is not copied from the message; the constructor builds
        /// it from the three name parts.
        /// </summary>
        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.EmployeeFulltName")]
        [EventFieldSaveableOrScenariesUsable(9, false, true)]
        readonly string EmployeeFullName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.Details")]
        [EventFieldSaveableOrScenariesUsable(10, false, true)]
        readonly string Details;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.OperatorFullName")]
        [EventFieldSaveableOrScenariesUsable(11, false, true)]
        readonly string OperatorFullName;

        [EventFieldLocalizedName("Plugins.Integration.BeltaNo.Event.OperatorLogin")]
        [EventFieldSaveableOrScenariesUsable(12, false, true)]
        readonly string OperatorLogin;

        #endregion

        /// <summary>
        /// The type and subtype enums are stored as their int values, so saved events and scenarios
        /// hold plain numbers rather than enum members.
        /// </summary>
        public BeltaNoEvent(LogMessage message)
        {
            this.DriverName = message.DriverName;
            this.EmployeeGroupFullName = message.EmployeeGroupFullName;
            this.EmployeeGroupName = message.EmployeeGroupName;
            this.EventType = (int)message.LogMessageType;
            this.EventSubType = (int)message.LogMessageSubType;
            this.EmployeeFirstName = message.EmployeeFirstName;
            this.EmployeeSecondName = message.EmployeeSecondName;
            this.EmployeeLastName = message.EmployeeLastName;
            this.EmployeeFullName = MiteNoCommon.GetEmployeeFullName(message.EmployeeFirstName, message.EmployeeSecondName, message.EmployeeLastName);
            this.Message = message.Message;
            this.Details = message.Details;
            this.OperatorFullName = message.OperatorFullName;
            this.OperatorLogin = message.OperatorLogin;
        }

        /// <summary>
        /// For example, with DriverName "D1", Message "Started" and every other string empty, the
        /// result is a space, the type name, " D1, Started". Message and Details always follow the
        /// driver, so an empty driver leaves the comma directly after the type name.
        /// </summary>
        public override Gardalor.Events.EventTextDescription GetDescription(Gardalor.RealTimeFrameProviding.IToStringConverter converter)
        {
            BeltaNoEventType beltaNoEventType = (BeltaNoEventType)(this.EventType);
            StringBuilder stringBuilder = new StringBuilder();
            // The type is formatted by its enum name, so a value with no matching
            // BeltaNoEventType member prints as the raw number. Every part starts with a
            // separator, so the text always begins with a space.
            stringBuilder.Append(String.Format(" {0}", beltaNoEventType));
            if (!(String.IsNullOrWhiteSpace(DriverName)))
            {
                stringBuilder.Append(String.Format(" {0}", this.DriverName));
            }
            if (!(String.IsNullOrWhiteSpace(Message)))
            {
                stringBuilder.Append(String.Format(", {0}", this.Message));
            }
            if (!(String.IsNullOrWhiteSpace(Details)))
            {
                stringBuilder.Append(String.Format(" {0}", this.Details));
            }
            if (!(String.IsNullOrWhiteSpace(EmployeeFullName)))
            {
                stringBuilder.Append(String.Format(", {0} - {1}", Strings.Plugins.Integration.BeltaNo.EventLog.Employee, this.EmployeeFullName));
            }
            if (!(String.IsNullOrWhiteSpace(EmployeeGroupName)))
            {
                stringBuilder.Append(String.Format(", {0} - {1}", Strings.Plugins.Integration.BeltaNo.Event.EmployeeGroupName, this.EmployeeGroupName));
            }
            // The operator part is added when either the login or the full name is set, and the
            // login is always written. If only the full name is set, the text reads ", " plus the
            // localized operator label, " - ", an empty login, then " (" full name ")".
            if ((!(String.IsNullOrWhiteSpace(OperatorFullName))) || (!(String.IsNullOrWhiteSpace(OperatorLogin))))
            {
                stringBuilder.Append(String.Format(", {0} - {1}", Strings.Plugins.Integration.BeltaNo.EventLog.Operator, this.OperatorLogin));
                if (!(String.IsNullOrWhiteSpace(OperatorFullName)))
                {
                    stringBuilder.Append(String.Format(" ({0})", this.OperatorFullName));
                }
            }
            return new EventTextDescription(stringBuilder.ToString());
        }
    }

    /// <summary>
    /// Holds the server address and credentials. The constructor supplies the defaults for newly
    /// created instances, and no OnDeserialized hook here refills a field that loaded data left
    /// out.
    /// </summary>
    [Serializable]
    class BeltaNoGeneralSettings : IEquatable<BeltaNoGeneralSettings>
    {
        public BeltaNoGeneralSettings()
        {
            this.ServerPath = "127.0.0.1";
            this.UserName = "Admin";
            this.Password = string.Empty;
        }

        [OptionalField]
        string _serverPath;

        [OptionalField]
        string _userName;

        [OptionalField]
        string _password;

        public string ServerPath
        {
            get { return _serverPath; }
            set { _serverPath = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Compares the three strings with ordinal, case-sensitive ==, so two nulls count as equal.
        /// other must not be null, because its properties are read without a check.
        /// </summary>
        public bool Equals(BeltaNoGeneralSettings other)
        {
            return this.ServerPath == other.ServerPath
                   && this.UserName == other.UserName
                   && this.Password == other.Password;
        }
    }

    /// <summary>
    /// Groups the message-type, employee and driver filters. Field initializers give a new instance
    /// three empty filter objects.
    /// </summary>
    [Serializable]
    class BeltaNoChannelSettings
    {
        public BeltaNoChannelSettings()
        {

        }
        [OptionalField]
        private MsgTypeFilterSettings _msgTypeFilterSettings = new MsgTypeFilterSettings();

        [OptionalField]
        private EmployeeFilterSettings _employeeFilterSettings = new EmployeeFilterSettings();

        [OptionalField]
        private DriverFilterSettings _driverFilterSettings = new DriverFilterSettings();

        public MsgTypeFilterSettings MsgTypeFilterSettings
        {
            get { return _msgTypeFilterSettings; }
            set { _msgTypeFilterSettings = value; }
        }

        public EmployeeFilterSettings EmployeeFilterSettings
        {
            get { return _employeeFilterSettings; }
            set { _employeeFilterSettings = value; }
        }

        public DriverFilterSettings DriverFilterSettings
        {
            get { return _driverFilterSettings; }
            set { _driverFilterSettings = value; }
        }
        /// <summary>
        /// Runs after the fields are restored and replaces any filter that came back null with a
        /// fresh default, so callers can dereference all three properties without checking.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_msgTypeFilterSettings == null)
            {
                _msgTypeFilterSettings = new MsgTypeFilterSettings();
            }
            if (_employeeFilterSettings == null)
            {
                _employeeFilterSettings = new EmployeeFilterSettings();
            }
            if (_driverFilterSettings == null)
            {
                _driverFilterSettings = new DriverFilterSettings();
            }
        }
    }
    /// <summary>
    /// A new instance allows every event and has two empty id lists. The lists hold the int values
    /// of the log message types and subtypes that were chosen.
    /// </summary>
    [Serializable]
    class MsgTypeFilterSettings
    {
        [OptionalField]
        bool _allowAllEvents = true;

        [OptionalField]
        List<int> _allowedLogMsgTypes = new List<int>();

        [OptionalField]
        List<int> _allowedMsgSubTypes = new List<int>();

        public bool AllowAllEvents
        {
            get { return _allowAllEvents; }
            set { _allowAllEvents = value; }
        }

        public List<int> AllowedLogMsgTypes
        {
            get { return _allowedLogMsgTypes; }
            set { _allowedLogMsgTypes = value; }
        }

        public List<int> AllowedMsgSubTypes
        {
            get { return _allowedMsgSubTypes; }
            set { _allowedMsgSubTypes = value; }
        }

        /// <summary>
        /// Only the two lists are restored here. The bool keeps whatever value the loaded data gave
        /// it.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_allowedLogMsgTypes == null)
            {
                _allowedLogMsgTypes = new List<int>();
            }
            if (_allowedMsgSubTypes == null)
            {
                _allowedMsgSubTypes = new List<int>();
            }
        }
    }
    /// <summary>
    /// Calls must come in order: LoadMessageTypesAsync first, then BuildTree with a tree builder,
    /// then GetSettings. Each step depends on state that the step before it set.
    /// </summary>
    class MessageTypeFilterViewModel : INotifyPropertyChanged
    {
        bool _allowAllEvents;

        /// <summary>
        /// This flag gates BuildTree and becomes true only after both network requests have
        /// finished.
        /// </summary>
        bool _settingsReceived;

        IEnumerable<LogMessageTypeSlimInfo> _messageTypesSlimInfos;

        IEnumerable<LogMessageSubtypeSlimInfo> _messageSubTypesSlimInfos;


        MsgTypeFilterSettings _messageTypeFilterSettings;

        MsgTypesTreeBuilder _messageTypesTreeBuilder;

        public bool AllowAllEvents
        {
            get { return _allowAllEvents; }
            set
            {
                if (value == _allowAllEvents)
                {
                    return;
                }

                _allowAllEvents = value;
                OnPropertyChanged(nameof(this.AllowAllEvents));
            }
        }

        /// <summary>
        /// The result comes entirely from the tree builder's current state, not from the
        /// AllowAllEvents property or the settings passed in at load time. It therefore needs
        /// BuildTree to have stored a builder after a completed load.
        /// </summary>
        public MsgTypeFilterSettings GetSettings()
        {
            return new MsgTypeFilterSettings
            {
                AllowAllEvents = _messageTypesTreeBuilder.AreAllTypesAllowed,
                AllowedMsgSubTypes = _messageTypesTreeBuilder.GetAllowedSubTypeIdentifiers().ToList(),
                AllowedLogMsgTypes = _messageTypesTreeBuilder.GetAllowedTypeIdentifiers().ToList()
            };
        }

        /// <summary>
        /// AllowAllEvents is updated, and raises PropertyChanged, before any request is made. The
        /// two requests run one after the other, and the settings and the flag are stored only
        /// after both succeed. If either request throws, _settingsReceived keeps its earlier value,
        /// so on a first load BuildTree stays a no-op.
        /// </summary>
        public async Task LoadMessageTypesAsync(MsgTypeFilterSettings msgTypeFilterSettings, LNetworkServiceClient authorizedClient)
        {
            this.AllowAllEvents = msgTypeFilterSettings.AllowAllEvents;

            this._messageTypesSlimInfos = await GetMessageTypesAsync(authorizedClient);

            this._messageSubTypesSlimInfos = await GetMessageSubTypesAsync(authorizedClient);
            this._messageTypeFilterSettings = msgTypeFilterSettings;
            this._settingsReceived = true;
        }

        /// <summary>
        /// Returns silently without storing the builder when no load has completed, so a later
        /// GetSettings still uses the previous builder, or null if none was ever stored.
        /// </summary>
        public void BuildTree(MsgTypesTreeBuilder messageTypesTreeBuilder)
        {
            if (!this._settingsReceived)
            {
                return;
            }

            this._messageTypesTreeBuilder = messageTypesTreeBuilder;
            // The lambda reads the three stored fields when it runs, not when it is created, so it
            // sees any values assigned in between.
            Invoking.InvokeIfRequired(() => this._messageTypesTreeBuilder.BuildTree(this._messageTypesSlimInfos, this._messageSubTypesSlimInfos, this._messageTypeFilterSettings));
        }

        /// <summary>
        /// Takes the service interface, so the caller's LNetworkServiceClient can be passed
        /// directly. The result collection from the response is returned as it is.
        /// </summary>
        static async Task<IEnumerable<LogMessageTypeSlimInfo>> GetMessageTypesAsync(ILNetworkService client)
        {
            var request = new GetLogMessageTypesRequest();
            var response = await client.GetLogMessageTypesAsync(request);
            return response.GetLogMessageTypesResult;
        }

        /// <summary>
        /// Mirrors GetMessageTypesAsync, but uses the subtype request and reads the subtype result.
        /// </summary>
        static async Task<IEnumerable<LogMessageSubtypeSlimInfo>> GetMessageSubTypesAsync(ILNetworkService client)
        {
            var request = new GetLogMessageSubtypesRequest();
            var response = await client.GetLogMessageSubtypesAsync(request);
            return response.GetLogMessageSubtypesResult;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes raising the event a no-op when nothing is subscribed.
        /// AllowAllEvents passes its name explicitly, so the CallerMemberName default is not used
        /// there.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
