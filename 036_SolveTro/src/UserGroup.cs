/*
 * Holds a user group's name, id and permission flags. The newer rights are nullable: they start as
 * false on construction, and a deserialization callback sets any still null to true. Equals
 * compares the name and every right but not Id, so groups with different ids can be equal.
 */
using System;
using System.Runtime.Serialization;

namespace SolveTro
{
    public class UserGroup
    {
        /// <summary>
        /// Each new instance gets its own Guid, which the setter or a deserializer may replace.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        private string _name;

        private bool _canConfigure;

        private bool _canShutdown;

        private bool _canChangeChannelMode;

        private bool _canManageRec;

        private bool _canAccessExpertMode;

        /// <summary>
        /// Nullable so a right absent from deserialized data can be told apart from an explicit
        /// false.
        /// </summary>
        private bool? _canPtz = false;

        private bool? _canReceiveSound = false;

        private bool? _canTransmitSound = false;

        private bool? _canAccessNewCamera = false;

        public Guid Id { get { return _id; } set { _id = value; } }
        public string Name { get { return _name; } set { _name = value; } }

        public bool CanConfigure
        {
            get { return _canConfigure; }
            set { _canConfigure = value; }
        }

        public bool CanShutdown
        {
            get { return _canShutdown; }
            set { _canShutdown = value; }
        }

        public bool CanChangeChannelMode
        {
            get { return _canChangeChannelMode; }
            set { _canChangeChannelMode = value; }
        }

        public bool CanManageRec
        {
            get { return _canManageRec; }
            set { _canManageRec = value; }
        }

        public bool CanAccessExpertMode
        {
            get { return _canAccessExpertMode; }
            set { _canAccessExpertMode = value; }
        }

        public bool? CanPTZ
        {
            get { return _canPtz; }
            set { _canPtz = value; }
        }

        public bool? CanReceiveSound
        {
            get { return _canReceiveSound; }
            set { _canReceiveSound = value; }
        }

        public bool? CanTransmitSound
        {
            get { return _canTransmitSound; }
            set { _canTransmitSound = value; }
        }

        public bool? CanAccessNewCamera
        {
            get { return _canAccessNewCamera; }
            set { _canAccessNewCamera = value; }
        }

        /// <summary>
        /// Returns the name, or null if none was set.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// Returns true at once for the same instance; otherwise the other object must be a
        /// UserGroup whose name and all nine rights match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj)) return true;

            var groupToCompare = obj as UserGroup;

            if (groupToCompare != null)
            {
                if (_name != groupToCompare._name) return false;
                if (_canConfigure != groupToCompare._canConfigure) return false;
                if (_canManageRec != groupToCompare._canManageRec) return false;
                if (_canShutdown != groupToCompare._canShutdown) return false;
                if (_canAccessExpertMode != groupToCompare._canAccessExpertMode) return false;
                if (_canChangeChannelMode != groupToCompare._canChangeChannelMode) return false;
                // For the nullable rights, null differs from both true and false.
                if (_canPtz != groupToCompare._canPtz) return false;
                if (_canReceiveSound != groupToCompare._canReceiveSound) return false;
                if (_canTransmitSound != groupToCompare._canTransmitSound) return false;
                if (_canAccessNewCamera != groupToCompare._canAccessNewCamera) return false;
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Runs only for serializers that honour System.Runtime.Serialization callbacks;
        /// XmlSerializer, which ReadUserGroup uses, ignores it and runs the field initializers, so
        /// missing rights stay false on that path.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            //Если группа пользователя старого формата (4.9.6), проставим текущим правам значения по умолчанию
            if (_canPtz == null)
            {
                // Only null rights change; values present in the data, true or false, are kept.
                _canPtz = true;
            }

            if (_canReceiveSound == null)
            {
                _canReceiveSound = true;
            }

            if (_canTransmitSound == null)
            {
                _canTransmitSound = true;
            }

            if (_canAccessNewCamera == null)
            {
                _canAccessNewCamera = true;
            }
        }
    }
}
