using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// A piece of a file that the client pushes to the server: the request is sent once per piece, the last
    /// one marked IsLast; the server answers the last piece with a FileTransmitResult.
    /// </summary>
    [Serializable]
    public abstract class FileTransmitRequest : ServerRequest
    {
        protected FileTransmitRequest(string serverUrl, AuthInfo authInfo) : base(serverUrl, authInfo) { }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public long Offset { get; set; }

        public byte[] Chunk { get; set; }

        public bool IsLast { get; set; }
    }

    /// <summary>Where the server put a pushed file, and the MD5 of what it got.</summary>
    [Serializable]
    public class FileTransmitResult
    {
        public FileTransmitResult(string filePath, string md5)
        {
            FilePath = filePath;
            MD5 = md5;
        }

        public string FilePath { get; private set; }

        public string MD5 { get; private set; }

        public string GetFilePath()
        {
            return FilePath;
        }

        public string GetMD5()
        {
            return MD5;
        }
    }

    /// <summary>
    /// Pushes a file to the server with a FileTransmitRequest, piece by piece, reporting the progress in percent.
    /// The server's MD5 must match the file's, else the transfer fails.
    /// </summary>
    public class FileTransmitter : IDisposable
    {
        public const int ChunkSize = 0x20000;

        private readonly FileTransmitRequest _request;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private event Action<int> ProgressChanged;
        private event Action Started;

        public FileTransmitter(FileTransmitRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            _request = request;
        }

        public void SubscribeProgress(Action<int> onProgress)
        {
            ProgressChanged += onProgress;
        }

        public void Subscribe(Action onStarted)
        {
            Started += onStarted;
        }

        public void Unsubscribe(Action onStarted)
        {
            Started -= onStarted;
        }

        public void Cancel()
        {
            _cancellation.Cancel();
        }

        public Task<FileTransmitResult> SendAsync(string filePath)
        {
            return Task.Run(() => Send(filePath), _cancellation.Token);
        }

        private FileTransmitResult Send(string filePath)
        {
            Started?.Invoke();
            string md5;
            using (var file = File.OpenRead(filePath))
            using (var hash = System.Security.Cryptography.MD5.Create())
            {
                md5 = BitConverter.ToString(hash.ComputeHash(file)).Replace("-", string.Empty);
                file.Position = 0;
                _request.FileName = Path.GetFileName(filePath);
                _request.FileSize = file.Length;
                var buffer = new byte[ChunkSize];
                object answer = null;
                do
                {
                    _cancellation.Token.ThrowIfCancellationRequested();
                    _request.Offset = file.Position;
                    var read = file.Read(buffer, 0, buffer.Length);
                    _request.Chunk = new byte[read];
                    Buffer.BlockCopy(buffer, 0, _request.Chunk, 0, read);
                    _request.IsLast = file.Position >= file.Length;
                    answer = RequestExecutor.ExecuteSync(_request);
                    ProgressChanged?.Invoke(file.Length == 0 ? 100 : (int)(file.Position * 100 / file.Length));
                }
                while (!_request.IsLast);

                var result = answer as FileTransmitResult;
                if (result == null)
                    throw new GardalorException("The server did not confirm the file " + _request.FileName);
                if (!string.Equals(result.GetMD5(), md5, StringComparison.OrdinalIgnoreCase))
                    throw new GardalorException("The file " + _request.FileName + " reached the server damaged");
                return result;
            }
        }

        public void Dispose()
        {
            _cancellation.Dispose();
        }
    }
}
