namespace MiteNo
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using SyteLin.BeltaNo.DAL.Entities.Entity.Log;

    /// <summary>
    /// Which employees' entries become events: all of them, or those of the listed groups (by the
    /// group name the service gives).
    /// </summary>
    [Serializable]
    class EmployeeFilterSettings : IVerifyMessageListener
    {
        [OptionalField]
        bool _allowAllEmployees = true;

        [OptionalField]
        List<string> _allowedEmployeeGroups = new List<string>();

        public bool AllowAllEmployees
        {
            get { return _allowAllEmployees; }
            set { _allowAllEmployees = value; }
        }

        public List<string> AllowedEmployeeGroups
        {
            get { return _allowedEmployeeGroups; }
            set { _allowedEmployeeGroups = value; }
        }

        public bool VerifyMessage(LogMessage message)
        {
            return AllowAllEmployees || AllowedEmployeeGroups.Contains(message.EmployeeGroupName);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_allowedEmployeeGroups == null)
            {
                _allowedEmployeeGroups = new List<string>();
            }
        }
    }

    /// <summary>
    /// Which drivers' (devices') entries become events: all of them, or those of the listed
    /// drivers (by name).
    /// </summary>
    [Serializable]
    class DriverFilterSettings : IVerifyMessageListener
    {
        [OptionalField]
        bool _allowAllDrivers = true;

        [OptionalField]
        List<string> _allowedDrivers = new List<string>();

        public bool AllowAllDrivers
        {
            get { return _allowAllDrivers; }
            set { _allowAllDrivers = value; }
        }

        public List<string> AllowedDrivers
        {
            get { return _allowedDrivers; }
            set { _allowedDrivers = value; }
        }

        public bool VerifyMessage(LogMessage message)
        {
            return AllowAllDrivers || AllowedDrivers.Contains(message.DriverName);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_allowedDrivers == null)
            {
                _allowedDrivers = new List<string>();
            }
        }
    }
}
