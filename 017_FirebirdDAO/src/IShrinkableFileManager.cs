/*
 * Disposable manager that opens shrinkable files and shrinks them, reporting the shrunk bytes
 * through an out long.
 */
using System;

using Gardalor.ArchiveFileTools;
using Gardalor.ArchiveFileTools.Interface;

internal interface IShrinkableFileManager : IDisposable
{ // Методы
    ShrinkableFile OpenFile(FileOpenRequest p0);

    bool CanShrink();

    void ShrinkFile(out long shrinkedBytes);
}
