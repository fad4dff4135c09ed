/*
 * Stores, returns and removes FileLink objects keyed by native pointer.
 */
using System;

internal interface IFileLinkCache
{
    void SetLinks(nint pointer, FileLink file);
    FileLink GetLinks(nint pointer);
    void RemoveLinks(nint pointer);
}
