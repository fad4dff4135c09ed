using System;
using System.IO;

namespace Gardalor.Util
{
    /// <summary>
    /// Keeps one serialized object in a file so that a crash while saving loses nothing: a save writes a new file
    /// beside the old one and then swaps them, keeping the previous version as "&lt;file&gt;.bak"; a read takes
    /// the file, else the backup. Failures are logged and reported through the Try results.
    /// </summary>
    public class CycledFileKeeper<T>
    {
        private readonly string _path;
        private readonly IMcLogger _logger;
        private readonly bool _isHidden;
        private readonly object _sync = new object();

        public CycledFileKeeper(string path, IMcLogger logger, bool isHidden = false)
        {
            _path = path;
            _logger = logger;
            _isHidden = isHidden;
        }

        public string FilePath
        {
            get { return _path; }
        }

        public bool TryGetData(out T data)
        {
            lock (_sync)
            {
                foreach (var file in new[] { _path, _path + ".bak" })
                {
                    if (!File.Exists(file))
                        continue;
                    try
                    {
                        data = (T)SerializationHelper.Deserialize(File.ReadAllBytes(file));
                        return true;
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Cannot read " + file);
                    }
                }
                data = default(T);
                return false;
            }
        }

        public bool TrySaveData(T data)
        {
            lock (_sync)
            {
                var temp = _path + ".tmp";
                try
                {
                    var directory = Path.GetDirectoryName(_path);
                    if (!string.IsNullOrEmpty(directory))
                        Directory.CreateDirectory(directory);
                    File.WriteAllBytes(temp, SerializationHelper.Serialize(data));
                    if (File.Exists(_path))
                    {
                        File.Copy(_path, _path + ".bak", true);
                        File.Delete(_path);
                    }
                    File.Move(temp, _path);
                    if (_isHidden)
                        File.SetAttributes(_path, File.GetAttributes(_path) | FileAttributes.Hidden);
                    return true;
                }
                catch (Exception e)
                {
                    _logger.LogException(e, "Cannot save " + _path);
                    return false;
                }
            }
        }
    }
}
