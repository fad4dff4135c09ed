using System.Net.Sockets;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Аргументы, генерируемые при появлении нового события.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NewRawFrameEventHandler(object sender, NewRawFrameEventArgs e);
    /// <summary>
    /// Raised for each new device event.
    /// </summary>
    public delegate void NewRawEventHandler(object sender, NewEventEventArgs e);

    /// <summary>
    /// Метод, вызываемый когда нужно сгенерировать событие.
    /// Генерируется событие верхнего уровня, наследого от RawChannelEvent,
    /// которое может быть обширного формата для сегментации его 
    /// элементарные виды
    /// </summary>
    /// <param name="externalEvent"></param>
    public delegate void GenerateEventDelegate(RawChannelEvent externalEvent, bool generateAlarm);
}
