/*
 * Names a panoramic mode and compares modes by NewName. Serialization keeps the obsolete Name
 * member in step: Name is copied from NewName before serializing, and after deserializing, data
 * holding only Name fills NewName from it. This way both the older and newer serialized forms
 * load.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Режим панорамирования.
    /// </summary>
    [Serializable]
    public class PanoramicMode
    {
        private string _newName;

        /// <summary>
        /// Устарело, используйте NewName
        /// </summary>
        [Obsolete("Name is deprecated in 29.10.2015. Use NewName instead.")]
        public virtual string Name { get; private set; }

        /// <summary>
        /// Название режима.
        /// </summary>
        public string NewName
        {
            get { return _newName; }
            private set { _newName = value; }
        }

        public PanoramicMode(string name)
        {
            NewName = name;
        }

        /// <summary>
        /// _newName is null only when the stored data lacked it, in which case the obsolete Name
        /// value is used.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (_newName == null)
            {
                _newName = Name;
            }
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            Name = NewName;
        }

        #region сравнение объектов
        /// <summary>
        /// Any PanoramicMode with the same NewName counts as equal, including a subclass such as
        /// PanoramicModeAreaNumber whose AreaNumber differs.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;

            var pm = obj as PanoramicMode;
            if (ReferenceEquals(null, pm)) return false;

            return string.Equals(NewName, pm.NewName);
        }

        public bool Equals(PanoramicMode panoramicModeToCompare)
        {
            if (ReferenceEquals(null, panoramicModeToCompare)) return false;

            return string.Equals(NewName, panoramicModeToCompare.NewName);
        }

        public override int GetHashCode()
        {
            return NewName.GetHashCode();
        }

        #endregion
    }
}
