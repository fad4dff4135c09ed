/*
 * A disposable component that accepts a nullable retention date for the archive.
 */
using System;

internal interface IArchiveRetention : IDisposable
{
    void SetRetentionDate(DateTime? date);
}
