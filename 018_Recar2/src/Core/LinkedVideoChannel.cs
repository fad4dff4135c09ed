/*
 * Holds a video channel Id and round-trips it through object storage as the "Id" attribute, using
 * the reader constructor and Save.
 */
using Dalledor.Storage;

namespace Recar2.Core
{
    public sealed class LinkedVideoChannel : ISupportSerialization
    {
        public int Id { get; }

        public LinkedVideoChannel(int id)
        {
            Id = id;
        }

        public LinkedVideoChannel(IObjectStorageReader reader)
        {
            Id = reader.ReadAttribute<int>(nameof(Id));
        }

        public void Save(IObjectStorageWriter writer)
        {
            writer.WriteAttribute(nameof(Id), Id);
        }
    }
}
