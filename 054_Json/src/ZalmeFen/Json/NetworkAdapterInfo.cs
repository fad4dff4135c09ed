/*
 * Adapter record set only through its constructor; NetworkMonitor passes the name plus maximum and
 * current bits divided by 1,048,576.
 */
using System;

namespace ZalmeFen.Json
{
    [Serializable]
    public class NetworkAdapterInfo
    {
        public string Name { get; private set; }
        public double Max { get; private set; }
        public double Current { get; private set; }
        
        public NetworkAdapterInfo(string name, double max, double current)
        {
            Name = name;
            Max = max;
            Current = current;
        }
    }
}
