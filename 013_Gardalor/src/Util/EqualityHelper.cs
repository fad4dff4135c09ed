using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;

namespace Gardalor.Util
{
    /// <summary>Value equality of configuration objects: their public properties compared one by one, collections item by item.</summary>
    public static class EqualityHelper
    {
        /// <summary>True when both arrays hold the same bytes (or both are null).</summary>
        public static bool AreBytesEquals(byte[] first, byte[] second)
        {
            if (first == null || second == null)
                return first == second;
            return first.Length == second.Length && first.SequenceEqual(second);
        }

        /// <summary>True when both objects hold the same values in all public properties, deeply (the configurator's change checks).</summary>
        public static bool AreObjectsTheSame(this object first, object second)
        {
            return AreObjectsEqualViaReflection(first, second);
        }

        /// <summary>True when both objects hold the same values in all public properties (but the ignored ones), deeply.</summary>
        public static bool AreObjectsEqualViaReflection<T>(T first, T second, params string[] ignoredProperties)
        {
            return AreEqual(first, second, new HashSet<string>(ignoredProperties ?? new string[0]), new HashSet<Tuple<object, object>>());
        }

        private static bool AreEqual(object first, object second, HashSet<string> ignored, HashSet<Tuple<object, object>> visited)
        {
            if (ReferenceEquals(first, second))
                return true;
            if (first == null || second == null)
                return false;
            var type = first.GetType();
            if (type != second.GetType())
                return false;
            if (type.IsPrimitive || type.IsEnum || first is string || first is decimal || first is DateTime || first is Guid || first is TimeSpan)
                return first.Equals(second);
            if (!type.IsValueType && !visited.Add(Tuple.Create(first, second)))
                return true;
            var firstDictionary = first as IDictionary;
            if (firstDictionary != null)
            {
                var secondDictionary = (IDictionary)second;
                if (firstDictionary.Count != secondDictionary.Count)
                    return false;
                foreach (DictionaryEntry entry in firstDictionary)
                {
                    if (!secondDictionary.Contains(entry.Key) || !AreEqual(entry.Value, secondDictionary[entry.Key], ignored, visited))
                        return false;
                }
                return true;
            }
            var firstEnumerable = first as IEnumerable;
            if (firstEnumerable != null)
            {
                var firstItems = firstEnumerable.Cast<object>().ToList();
                var secondItems = ((IEnumerable)second).Cast<object>().ToList();
                return firstItems.Count == secondItems.Count
                       && firstItems.Zip(secondItems, (a, b) => AreEqual(a, b, ignored, visited)).All(equal => equal);
            }
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (ignored.Contains(property.Name) || property.GetIndexParameters().Length > 0 || !property.CanRead)
                    continue;
                if (!AreEqual(property.GetValue(first), property.GetValue(second), ignored, visited))
                    return false;
            }
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (ignored.Contains(field.Name))
                    continue;
                if (!AreEqual(field.GetValue(first), field.GetValue(second), ignored, visited))
                    return false;
            }
            return true;
        }
    }

    public static class NetHelper
    {
        /// <summary>Opens a TCP connection to the host's port and closes it; throws when it cannot be made within 3 s.</summary>
        public static void CheckConnect(string host, int port)
        {
            using (var client = new TcpClient())
            {
                var connect = client.ConnectAsync(host, port);
                if (!connect.Wait(3000) || !client.Connected)
                    throw new GardalorException(string.Format("No connection to {0}:{1}", host, port));
            }
        }
    }
}
