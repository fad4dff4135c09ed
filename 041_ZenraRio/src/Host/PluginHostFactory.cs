using System;
using System.IO;
using Gardalor;
using Gardalor.Frozen.ConfigStorage;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// What the server's plug-in host hands the plug-ins to work with (IPluginHost.CreatePluginHostFabric): memory pools,
/// files written whole (020's processor keeps the rows it sent in one), and the configuration's plug-in data that the
/// server's start hands the host.
/// </summary>
public class ServerPluginHostFactory : IPluginHostFactory
{
    private readonly PluginPushChannel _pushChannel;

    public ServerPluginHostFactory(PluginPushChannel pushChannel)
    {
        _pushChannel = pushChannel;
    }

    public IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
    {
        return new BytesMemoryManager(maxBufferPoolSize, maxBufferSize);
    }

    public IFileTransactionManager CreateFileTransactionManager()
    {
        return new FileTransactions();
    }

    /// <summary>No server plug-in asks for network clients through the host.</summary>
    public ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams)
    {
        throw new NotSupportedException("The server's plug-in host makes no TCP clients");
    }

    public IPluginConfigDataService CreatePluginConfigDataService()
    {
        return _pushChannel.ConfigDataService;
    }

    /// <summary>A file is written beside its place and then moved there, so a reader never finds half of it.</summary>
    private class FileTransactions : IFileTransactionManager
    {
        public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileToWrite)));
                var written = fileToWrite + ".new";
                File.WriteAllBytes(written, bytesToWrite);
                if (File.Exists(fileToWrite))
                    File.Delete(fileToWrite);
                File.Move(written, fileToWrite);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Plug-in file " + fileToWrite + " was not written");
                return false;
            }
        }

        public bool IsFileExists(string filePath) => File.Exists(filePath);

        public byte[] ReadWithTransaction(string fileToWrite) => File.ReadAllBytes(fileToWrite);
    }
}
