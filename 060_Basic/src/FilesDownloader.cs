/*
 * Downloads a sequence of recording files on a background thread and hands them to a consumer
 * through a bounded queue. Start launches the worker, which repeatedly asks the subclass for the
 * files after a given time. For each file it reads the bytes into memory-manager buffers, enqueues
 * a DownloadedFile and blocks while the queue is over half full. TryGetNext waits on the queue or
 * on an exit event, then returns a file, reports the end of the files or throws for a worker
 * failure; each dequeue wakes the worker. Stop sets the stop flag, empties the queue, releases the
 * worker, joins or aborts it and disposes the memory manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using Gardalor;
using Basic.Data;
using Basic.Device.Storage.SD;
using Basic.Exceptions;
using Basic.Queues;

/// <summary>
/// Pairs a file description with its bytes; the consumer receives it from TryGetNext and must
/// Dispose it to release the bytes.
/// </summary>
public class DownloadedFile : IDisposable
{
    private RemoteFileInfo _info;
    private IReferencedBytes _buffer;

    public DownloadedFile(RemoteFileInfo info, IReferencedBytes buffer)
    {
        Info = info;
        // Keeps the result of CreateReferencedBytesCopy rather than the buffer passed in, because
        // AddFilesList disposes its own buffer right after enqueueing.
        Bytes = buffer.CreateReferencedBytesCopy();
    }

    public RemoteFileInfo Info
    {
        get { return _info; }
        set { _info = value; }
    }

    public IReferencedBytes Bytes
    {
        get { return _buffer; }
        set { _buffer = value; }
    }

    public void Dispose()
    {
        Bytes.Dispose();
    }
}

public abstract class FilesDownloader
{
    //макс размер файла записи для скачки
    //мегабайт в байтах
    private const int MaxFileLength = 32*1024*1024;

    /// <summary>
    /// Created on the worker thread the first time it is null and disposed by Stop, so each Start
    /// after a Stop builds a new one.
    /// </summary>
    private IBytesMemoryManager _memory;
    private Thread _thread;
    /// <summary>
    /// Collects the response bytes of one file before ReceiveData turns them into a memory-manager
    /// buffer; it is created together with _memory.
    /// </summary>
    private ChunkBuffer _fileReceiverStream;

    private readonly Basic.Queues.DataQueue<DownloadedFile> _bufferToParse =
        new Basic.Queues.DataQueue<DownloadedFile>(1, false, false);

    /// <summary>
    /// Signalled by TryGetNext after each dequeue and by Stop, to wake the worker from its
    /// back-pressure wait.
    /// </summary>
    private readonly ManualResetEvent _parseBuffersReaderEvent = 
        new ManualResetEvent(false);
    
    /// <summary>
    /// Once the worker finishes or fails, this stays set, so every later TryGetNext returns at once
    /// and reads the flags; Start resets it.
    /// </summary>
    private readonly ManualResetEvent _exitDownloadingEvent = 
        new ManualResetEvent(false);

    /// <summary>
    /// The consumer's wait set: queue data or worker done. TryGetNext ignores which handle fired
    /// and checks the flags and the count instead.
    /// </summary>
    private readonly WaitHandle[] _handles;

    /// <summary>
    /// Reusable 4 MiB chunk for reading response streams.
    /// </summary>
    private readonly byte[] _tempBufferForRead = new byte[4 * 1024 * 1024];

    private bool _isUnconditionalStop;
    /// <summary>
    /// True only until the first file after Start is downloaded; that file sizes the queue.
    /// </summary>
    private bool _isNeedGetNewMemoryManager = true;
    /// <summary>
    /// Both end flags are set just before the exit event is signalled, so a consumer woken by that
    /// event already sees why.
    /// </summary>
    private bool _isDownloadingFilesEnds;
    private bool _isDownloadStoped;

    protected FilesDownloader()
    {
        _handles = new[]
        {
            _bufferToParse.GetWaitHandle(),
            _exitDownloadingEvent,
        };
    }

    protected abstract int CalculateMaxMemoryManagerSize();

    protected abstract HttpRequest CreateWebRequest(RemoteFileInfo fileInfo);

    protected abstract List<RemoteFileInfo> GetFilesToDownload(DateTime startTime);

    /// <summary>
    /// A file with no data is logged and skipped; any other exception from ReceiveData leaves this
    /// method and ends the worker through the handler in GetFiles.
    /// </summary>
    private void AddFilesList(IEnumerable<RemoteFileInfo> filesList)
    {
        foreach (var file in filesList)
        {
            if (_isUnconditionalStop)
            {
                return;
            }

            IReferencedBytes buffer;
#region Сохранение данных во внутренний буфер

            try
            {
                buffer = ReceiveData(file);
                if (buffer == null)
                {
                    throw new NoNullAllowedException("Метод закачки файла вернул null");
                }
            }
            catch (FileUnavailableException ex)
            {
                Logger.LogException(ex, string.Format("Произошла ошибка при скачивании файла: {0} - файл недоступен", file.Path));
                continue;
            }

            if (_isNeedGetNewMemoryManager)
            {
                _isNeedGetNewMemoryManager = false;
                CalculateQueueSize(buffer);
            }

            using (buffer)
            {
                _bufferToParse.Enqueue(new DownloadedFile(file, buffer));
            }

            // Back-pressure: the thread blocks while the queue is more than half full, and a
            // dequeue or Stop wakes it. With a limit of 4, it waits while the count is 3 or more.
            // The reset comes before each count check, so a signal sent after the check releases
            // the wait.
            _parseBuffersReaderEvent.Reset();
            while (_bufferToParse.Count > _bufferToParse.MaxSize/2)
            {
                _parseBuffersReaderEvent.WaitOne();
                _parseBuffersReaderEvent.Reset();
            }
#endregion
        }
    }

    /// <summary>
    /// Worker entry point; the argument is the start time that Start passes in boxed form.
    /// </summary>
    private void GetFiles(object arg)
    {
        try
        {
            var timeToDownload = (DateTime)arg;

            if (_memory == null)
            {
                int maxDataManagerSize = CalculateMaxMemoryManagerSize();
                // The memory manager is built with four times the subclass size and that size, and
                // the chunk buffer uses the same size.
                _memory = MemoryManagerFactory.GetMemoryManager(maxDataManagerSize * 4, maxDataManagerSize);
                _fileReceiverStream = new ChunkBuffer(maxDataManagerSize);
            }

            //Если пришел пустой список данных, значит на данный момент данных больше нет.
            while (!_isUnconditionalStop)
            {
                var fileForDownload = GetFilesToDownload(timeToDownload);
                if (fileForDownload == null)
                {
                    throw new NoNullAllowedException("Метод получения списка файлов для закачки вернул null");
                }

                // An empty list means there are no more files: the worker sets the end flag,
                // signals the consumer and exits.
                if (fileForDownload.Count == 0)
                {
                    _isDownloadingFilesEnds = true;
                    _exitDownloadingEvent.Set();

                    break;
                }

                AddFilesList(fileForDownload);
                // The next query starts where the last listed file ends; files ending at 10:05 and
                // 10:10 make it start at 10:10.
                timeToDownload = fileForDownload[fileForDownload.Count - 1].EndTime;
            }

        }
        catch (Exception ex)
        {
            // A ThreadAbortException comes from the abort in Stop and is only logged; any other
            // error marks the worker as failed and wakes the consumer, whose next TryGetNext then
            // throws FileDownloaderException.
            if (!(ex is ThreadAbortException))
            {
                _isDownloadStoped = true;
                _exitDownloadingEvent.Set();
            }
            Logger.LogException(ex, "Произошла ошибка в потоке скачивания файлов");
        }
    }

    private void CalculateQueueSize(IReferencedBytes buffer)
    {
        const int maxDataManagerSize = MaxFileLength;

        // Example: a first file of 10 MiB gives 32/10 = 3 slots, and a file over 32 MiB gives 0,
        // which is raised to 1. Only the first file after each Start is measured.
        _bufferToParse.MaxSize = maxDataManagerSize / buffer.Length;
        if (_bufferToParse.MaxSize == 0)
        {
            _bufferToParse.MaxSize = 1;
        }
    }
    
    /// <summary>
    /// Clears every flag and the exit event before the new thread starts, so the worker does not
    /// see the end or failure state of an earlier run.
    /// </summary>
    public void Start(DateTime startTime)
    {
        _isDownloadStoped = false;
        _isNeedGetNewMemoryManager = true;
        _isDownloadingFilesEnds = false;
        _exitDownloadingEvent.Reset();
        _isUnconditionalStop = false;
        _thread = ThreadFactory.Create("FileDownloader", GetFiles);
        _thread.Start(startTime);
    }

    /// <summary>
    /// A second call returns at once. Clearing the queue and setting the event lets the worker's
    /// back-pressure loop see an empty queue and leave, and it then returns on the stop flag.
    /// </summary>
    public void Stop()
    {
        if (_isUnconditionalStop)
        {
            return;
        }

        _isUnconditionalStop = true;

        _bufferToParse.Clear();
        //Выходим из ожидания, на тот случай, если кто-то висел в ожидании
        _parseBuffersReaderEvent.Set();
    
        // Waits up to 15 seconds for the worker and aborts it if that times out; only after that
        // is the memory manager disposed.
        if ((_thread != null) && !_thread.Join(15 * 1000))
        {
            _thread.Abort();
        }
        if (_memory != null)
        {
            _memory.Dispose();
            _memory = null;
        }
    }

    /// <summary>
    /// Метод скачивания файла. При ошибке бросает исключение.
    /// </summary>
    /// <param name="fileInfo">Структура, описывающая скачиваемый файл</param>
    /// <returns>Буфер, содержащий скачанный файл</returns>
    private IReferencedBytes ReceiveData(RemoteFileInfo fileInfo)
    {
        // The response stream is drained into the chunk buffer; getting no data at all counts as
        // an unavailable file, which AddFilesList skips.
        using (var responseStream = CreateWebRequest(fileInfo).GetResponseStream())
        {
            if (responseStream == null)
            {
                throw new NoNullAllowedException("GetResponseStream вернул null");
            }

            int readSize;
            while ((readSize = responseStream.Read(_tempBufferForRead, 0, _tempBufferForRead.Length)) != 0)
            {
                _fileReceiverStream.Write(_tempBufferForRead, 0, readSize);
            }

            if (_fileReceiverStream.SizeWritedData == 0)
            {
                throw new FileUnavailableException();
            }

            //Если получили не все данные, то считаем операцию выполненной с ошибкой
            if (_fileReceiverStream.SizeWritedData < fileInfo.ExpectedLength)
            {
                // This check only applies to files with a known length: with the default
                // ExpectedLength of -1, any non-empty download passes.
                throw new ConnectionException("Произошел разрыв соединения при закачке файла");
            }
        }

        var dataChunk = _fileReceiverStream.GetReceivedBytes();
        return _memory.CreateReferencedBytesFrom(dataChunk.Buffer, dataChunk.BeginOffset, dataChunk.Length);
    }

    /// <summary>
    /// Метод получения скачанного файла. При ошибке закачки файла бросает исключение.
    /// </summary>
    /// <param name="downloadedFile">Скачанный файл</param>
    /// <returns>Статус закачки</returns>
    public DownloadStatus TryGetNext(out DownloadedFile downloadedFile)
    {
        // Waits at most 60 seconds.
        return TryGetNext(60 * 1000, out downloadedFile);
    }

    /// <summary>
    /// Метод получения скачанного файла. При ошибке закачки файла бросает исключение.
    /// </summary>
    /// <param name="millisecondsTimeout">Таймаут ожидания скачанных файлов</param>
    /// <param name="downloadedFile">Следующий скачанный файл</param>
    /// <exception cref="TimeoutException">Бросается, если не удалось получить буфер за заданный таймаут</exception>
    /// <returns>Статус закачки</returns>
    public DownloadStatus TryGetNext(int millisecondsTimeout, out DownloadedFile downloadedFile)
    {
        downloadedFile = null;

        // Returns when the queue has data or the exit event is set. Because that event stays set,
        // files still queued after the end are delivered before NoMoreFiles is reported.
        if (WaitHandle.WaitAny(_handles, millisecondsTimeout) == WaitHandle.WaitTimeout)
        {
            throw new TimeoutException("Не удалось получить следующий файл");
        }

        // A worker failure is reported before any files still in the queue are returned.
        if (_isDownloadStoped)
        {
            throw new FileDownloaderException("Произошла ошибка в потоке закачки файлов");
        }

        if ((_bufferToParse.Count == 0) && (_isDownloadingFilesEnds))
        {
            return DownloadStatus.NoMoreFiles;
        }

        downloadedFile = _bufferToParse.Dequeue();
        
        if (downloadedFile == null)
        {
            throw new NullReferenceException("Прочитали нулевой элемент из очереди");
        }

        //Разбудили список добавления данных
        _parseBuffersReaderEvent.Set();

        return DownloadStatus.Success;
    }
}
