using System;

internal interface IDateFilterReader : IDisposable
{
    /// <summary>
    /// A null date removes the filter.
    /// </summary>
    void SetDateFilter(DateTime? date);
}
