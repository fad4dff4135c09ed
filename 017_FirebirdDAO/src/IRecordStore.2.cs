/*
 * Stores media descriptions under a record id and returns them as a read-only collection.
 */
using System;
using System.Collections.ObjectModel;

internal interface IRecordStore
{
    void AddRecord(Guid id, MediaDescription description);
    void UpdateRecord(Guid id, MediaDescription description);
    ReadOnlyCollection<MediaDescription> GetRecords(Guid id);
}
