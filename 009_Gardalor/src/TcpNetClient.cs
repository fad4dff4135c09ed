/*
 * Adapts a TcpClient to IBytesPool. Rent reads the bytes pending on the socket into one buffer
 * from the memory manager, Return writes a buffer to the socket, and Clear closes the connection.
 */
using System.Net.Sockets;
using Gardalor;

/// <summary>
/// Класс, реализующий сетевое взаимодействие с клиентом https://docs.microsoft.com/ru-ru/dotnet/api/system.net.sockets.tcpclient
/// </summary>
internal class TcpNetClient : IBytesPool
{
  private readonly TcpClient _tcpClient;
  private readonly int _readBufferSize;

  public string RemoteAddress
  {
    get { return _tcpClient.Client.RemoteEndPoint.ToString(); }
  }

  public TcpNetClient(TcpClient tcpClient, int readBufferSize = 51200)
  {
    _tcpClient = tcpClient;
    _readBufferSize = readBufferSize;
  }

  /// <summary>
  /// Reads until the socket reports nothing more available. With the default 51200-byte buffer and
  /// 1000 bytes pending, one read takes 1000 bytes and a 1000-byte slice is returned. A closed
  /// connection, or a buffer that fills while data is still pending, throws IOException.
  /// </summary>
  public IReferencedBytes Rent(IBytesMemoryManager bufferManager)
  {
    using (var result = bufferManager.CreateReferencedBytes(_readBufferSize))
    {
      int total = 0;
      while (total < result.Length)
      {
        var read = _tcpClient.GetStream().Read(result.Buffer, result.Offset + total, result.Length - total);
        if (read <= 0) throw new System.IO.IOException("NetClient: Couldn't read from network (timeout).");

        total += read;
        if (_tcpClient.Available <= 0)
          return result.CreateSubReferencedBytes(0, total);
      }
      throw new System.IO.IOException("NetClient: Couldn't read from network (too much packet).");
    }
  }

  public void Return(IReferencedBytes bytes)
  {
    _tcpClient.GetStream().Write(bytes.Buffer, bytes.Offset, bytes.Length);
  }

  public int GetAvailableCount()
  {
    return _tcpClient.Available;
  }

  public void Clear()
  {
    _tcpClient.Close();
  }
}
