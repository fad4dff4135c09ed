using System;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;

/// <summary>
/// Абстрактный класс для текстовых сообщений.
/// </summary>
internal abstract class MessageChannelBase : IDisposable, IMessageChannel
{
  /// <summary>
  /// Менеджер буферов памяти.
  /// </summary>
  protected readonly IBytesMemoryManager bytesMemoryManager;
  /// <summary>
  /// The flag is volatile so that a Dispose on one thread is seen by ThrowIfDisposed on another.
  /// </summary>
  private volatile bool _isDisposed;

  /// <summary>
  /// Событие отключения TextMessager.
  /// </summary>
  public event Action<IMessageChannel> Disposing;

  /// <summary>
  /// Флаг того, что в видеопоток есть сообщения для отправки.
  /// </summary>
  public bool IsOpen
  {
    get { return IsDataAvailable(); }
  }

  public abstract bool IsDataAvailable();

  /// <summary>
  /// Конструктор TextMessager.
  /// </summary>
  /// <param name="memoryManager">Менеджер буфера памяти.</param>
  protected MessageChannelBase(IBytesMemoryManager memoryManager)
  {
    bytesMemoryManager = memoryManager;
  }

  /// <summary>
  /// Получение текстового сообщения из сообщения.
  /// </summary>
  /// <returns>Текст сообщения.</returns>
  public abstract string ReceiveMessage();

  /// <summary>
  /// Трансформирует текстового сообщения в строку и кладет в очередь сообщений для отправки.
  /// </summary>
  /// <param name="text">Ответ, передаваемый клиенту.</param>
  public abstract void SendMessage(string text);

  /// <summary>
  /// Закрытие TextMessager'а.
  /// </summary>
  public void Dispose()
  {
    // Handlers are taken and cleared before being raised, so they run at most once, even if one
    // throws and Dispose is called again. The flag is set only after they return. Exceptions are
    // logged, not rethrown.
    try
    {
      if (_isDisposed) return;
      var temp = Disposing;
      Disposing = null;
      if (temp != null) temp(this);
      _isDisposed = true;
    }
    catch (Exception e)
    {
      RtspLog.WriteExceptionInfo(e, "TextMessager->Dispose");
    }
  }

  /// <summary>
  /// Проверка объекта на возможность вызовов методов текущего объекта. При неудачной проверке выбрасывается исключение.
  ///</summary>
  protected void ThrowIfDisposed()
  {
    if (_isDisposed) throw new RtspDisposedException("TextMessager already Disposed.");
  }
}
