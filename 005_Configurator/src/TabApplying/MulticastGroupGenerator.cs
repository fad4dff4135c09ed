using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Configurator.TabApplying
{
    /// <summary>
    /// Gives out the multicast groups (IPv4 addresses) of the ranges "first-last" that the configuration allows, each
    /// once: addresses already taken are removed from the free ones.
    /// </summary>
    internal class MulticastGroupGenerator
    {
        private readonly List<Tuple<uint, uint>> _intervals = new List<Tuple<uint, uint>>();
        private readonly HashSet<uint> _taken = new HashSet<uint>();

        public MulticastGroupGenerator(IEnumerable<string> intervals)
        {
            foreach (var interval in intervals ?? Enumerable.Empty<string>())
            {
                var bounds = interval.Split('-');
                uint first, last;
                if (bounds.Length == 2 && TryParse(bounds[0], out first) && TryParse(bounds[1], out last) && first <= last)
                    _intervals.Add(Tuple.Create(first, last));
            }
        }

        /// <summary>Whether the address lies in one of the ranges.</summary>
        public bool IsInnerAddress(string address)
        {
            uint value;
            return TryParse(address, out value) && _intervals.Any(i => value >= i.Item1 && value <= i.Item2);
        }

        /// <summary>Whether the address lies in one of the ranges and is still free.</summary>
        public bool IsFreeInnerAddress(string address)
        {
            uint value;
            return IsInnerAddress(address) && TryParse(address, out value) && !_taken.Contains(value);
        }

        /// <summary>Takes the address out of the free ones.</summary>
        public void RemoveSelectedAddress(string address)
        {
            uint value;
            if (TryParse(address, out value))
                _taken.Add(value);
        }

        /// <summary>Takes the first free address of the ranges; false when none is left.</summary>
        public bool TryReserveFreeAddress(out string address)
        {
            foreach (var interval in _intervals)
            {
                for (var value = interval.Item1; value <= interval.Item2 && value >= interval.Item1; value++)
                {
                    if (_taken.Add(value))
                    {
                        address = ToAddress(value);
                        return true;
                    }
                }
            }
            address = null;
            return false;
        }

        private static bool TryParse(string text, out uint value)
        {
            value = 0;
            IPAddress address;
            if (string.IsNullOrWhiteSpace(text) || !IPAddress.TryParse(text.Trim(), out address) || address.GetAddressBytes().Length != 4)
                return false;
            var bytes = address.GetAddressBytes();
            value = (uint)bytes[0] << 24 | (uint)bytes[1] << 16 | (uint)bytes[2] << 8 | bytes[3];
            return true;
        }

        private static string ToAddress(uint value)
        {
            return string.Format("{0}.{1}.{2}.{3}", value >> 24, (value >> 16) & 255, (value >> 8) & 255, value & 255);
        }
    }
}
