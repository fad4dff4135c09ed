using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Gardalor.Util
{
    /// <summary>Packs named byte arrays into one zip archive in memory.</summary>
    public static class ZipHelper
    {
        /// <summary>A file of the archive: its bytes and its entry name.</summary>
        public class ZipItem
        {
            public ZipItem(byte[] data, string name)
            {
                Data = data;
                Name = name;
            }

            public byte[] Data { get; private set; }

            public string Name { get; private set; }
        }

        public static byte[] Zip(IEnumerable<ZipItem> items)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var item in items)
                    {
                        using (var entry = archive.CreateEntry(item.Name).Open())
                            entry.Write(item.Data, 0, item.Data.Length);
                    }
                }
                return stream.ToArray();
            }
        }
    }
}
