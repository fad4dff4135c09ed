/*
 * Keeps file links keyed by a native handle: set, get and remove.
 */
using System;

internal interface IFileLinkStore
{
    void SetLinks(IntPtr handle, FileLink links);
    FileLink GetLinks(IntPtr handle);
    void RemoveLinks(IntPtr handle);
}
