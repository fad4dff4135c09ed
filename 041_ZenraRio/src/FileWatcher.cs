/*
 * Wraps a FileSystemWatcher so that Changed fires when a file matching the given filter is created
 * in the directory. Start subscribes and enables events, and does nothing if the object is
 * disposed or already watching. The Created handler stops watching before it raises Changed, so
 * Start must be called again for each later notification.
 */
using System;
using System.IO;

internal class FileWatcher : IDisposable
{
    private bool _isDisposed;
    private FileSystemWatcher _watcher;

    public FileWatcher(string directory, string filePath)
    {
        _watcher = new FileSystemWatcher(directory, filePath);
    }

    public event Action Changed;

    public void Start()
    {
        if (_isDisposed)
            return;
        if (_watcher.EnableRaisingEvents)
            return;

        _watcher.Created += watcher_Created;
        _watcher.EnableRaisingEvents = true;
    }

    public void Stop()
    {
        _watcher.EnableRaisingEvents = false;
        _watcher.Created -= watcher_Created;
    }

    public void Dispose()
    {
        if (_isDisposed)
            return;
        _isDisposed = true;
        Stop();
        _watcher.Dispose();
    }

    private void watcher_Created(object sender, FileSystemEventArgs e)
    {
        try
        {
            // Exceptions thrown by Changed subscribers are logged here instead of reaching the
            // watcher's event thread.
            Stop();
            Changed?.Invoke();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, "При обновлении статуса на брелоке произошла ошибка");
        }
    }
}
