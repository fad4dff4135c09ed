/*
 * Disposable session whose BeginWrite returns an IDateFilter from an int and a double.
 */
using System;

using Gardalor.ArchiveFileTools.Interface;

internal interface IArchiveSession : IDisposable
{ // Методы
    IDateFilter BeginWrite(int p0, double p1);
}
