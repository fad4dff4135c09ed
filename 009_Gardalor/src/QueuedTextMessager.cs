using System;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;

/// <summary>
/// Класс, описывающий локальное сообщение для внутренней коммуникации между элементами Rtsp.
/// </summary>
internal class QueuedTextMessager : IDisposable, IMessageChannel
{
  /// <summary>
  /// Дескриптор получения/отправки сообщения из/в очереди данных.
  /// </summary>
  public readonly string Name;
  private readonly int _timeout;
  private volatile bool _isDisposed;
  private readonly DataQueue<string> _queue = new DataQueue<string>(1, false, false);

  /// <summary>
  /// Конструктор QueuedTextMessager.
  /// </summary>
  /// <param name="descriptor">Дескриптор получения/отправки сообщения из/в очереди данных.</param>
  /// <param name="timeout">Время ожидания получения из очереди(мс).</param>
  public QueuedTextMessager(string descriptor, int timeout)
  {
    Name = descriptor;
    _timeout = timeout;
  }

  /// <summary>
  /// Закрытие LocalMessager'а.
  /// </summary>
  public void Dispose()
  {
    try
    {
      if (_isDisposed) return;
      // The flag is set before the queue is disposed, so SendMessage and ReceiveMessage refuse
      // calls from then on. A second Dispose returns early.
      _isDisposed = true;
      _queue.Dispose();
    }
    catch (Exception e)
    {
      RtspLog.WriteExceptionInfo(e, "Rtsp(534)");
    }
  }

  /// <summary>
  /// Метод, проверяющий есть ли в очереди сообщения на отправку.
  /// </summary>
  public bool IsOpen
  {
    // True only while at least one message is queued. It does not report whether the channel is
    // disposed.
    get { return _queue.Count > 0; }
  }

  /// <summary>
  /// Метод, принимающий сообщение из очереди.
  /// </summary>
  /// <returns>Сообщение из очереди.</returns>
  public string ReceiveMessage()
  {
    if (_isDisposed) throw new RtspDisposedException();
    // Waits up to _timeout milliseconds. A null result counts as a timeout, which is why
    // SendMessage rejects null text.
    var response = _queue.Dequeue(_timeout);
    if (response == null) throw new RtspTimeoutException("Rtsp(30)");
    return response;
  }

  /// <summary>
  /// Метод, добавляющий сообщения для отправки в очередь.
  /// </summary>
  /// <param name="text"> Текст сообщения для отправки. </param>
  public void SendMessage(string text)
  {
    if (text == null) throw new ArgumentNullException("text");
    if (_isDisposed) throw new RtspDisposedException();
    _queue.Enqueue(text);
  }
}
