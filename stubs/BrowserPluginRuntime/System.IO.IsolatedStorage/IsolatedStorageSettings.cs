// Stand-in for the browser plug-in runtime's System.IO.IsolatedStorage.IsolatedStorageSettings,
// which the full framework lacks: the application's key/value settings, kept in the user's
// isolated store. Each value is written with the DataContractSerializer of its own type.
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "ApplicationSettings.xml";
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (_applicationSettings == null)
                {
                    var settings = new IsolatedStorageSettings();
                    settings.Load();
                    _applicationSettings = settings;
                }
                return _applicationSettings;
            }
        }

        public object this[string key]
        {
            get { lock (_values) return _values[key]; }
            set { lock (_values) _values[key] = value; }
        }

        public bool Contains(string key)
        {
            lock (_values) return _values.ContainsKey(key);
        }

        public void Save()
        {
            lock (_values)
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            using (var stream = store.CreateFile(FileName))
            using (var writer = XmlWriter.Create(stream))
            {
                writer.WriteStartElement("Settings");
                foreach (var pair in _values)
                {
                    if (pair.Value == null)
                        continue;
                    var type = pair.Value.GetType();
                    writer.WriteStartElement("Entry");
                    writer.WriteAttributeString("Key", pair.Key);
                    writer.WriteAttributeString("Type", type.AssemblyQualifiedName);
                    new DataContractSerializer(type).WriteObject(writer, pair.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        private void Load()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (!store.FileExists(FileName))
                    return;
                using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                using (var reader = XmlReader.Create(stream))
                {
                    while (reader.ReadToFollowing("Entry"))
                    {
                        var key = reader.GetAttribute("Key");
                        var type = Type.GetType(reader.GetAttribute("Type"));
                        reader.ReadStartElement();
                        if (type != null)
                            _values[key] = new DataContractSerializer(type).ReadObject(reader);
                    }
                }
            }
        }
    }
}
