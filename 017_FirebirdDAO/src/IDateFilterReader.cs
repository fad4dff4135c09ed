using System;

internal interface IDateFilterReader : IDisposable
{
    /// <summary>
    /// A null date removes the filter.
    /// </summary>
    void SetDateFilter(DateTime? date);

    /// <summary>
    /// Set when the write session wants the sync to stop between two parts.
    /// </summary>
    bool IsCancellationRequested { get; }
}
