using System;
using System.Collections.Generic;

namespace Gardalor.Serialization
{
    /// <summary>A list that is kept in the serialized configuration.</summary>
    [Serializable]
    public class SerializableList<T> : List<T>
    {
        public SerializableList()
        {
        }

        public SerializableList(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
