using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Контроллер потоков с камеры.
    /// </summary>
    public interface ICameraServiceProvider
    {
        /// <summary>
        /// Событие поступления кадра на видео или оан канал.
        /// </summary>
        event NewRawFrameEventHandler NewRawFrame;

        /// <summary>
        /// Событие поступления нового события на специальный канал с камеры.
        /// </summary>
        event NewRawEventHandler NewEvent;

        /// <summary>
        /// Событие поступало сообщение для лога.
        /// </summary>
        event EventHandler NewLogRecord;

        /// <summary>
        /// Сообщения лога проверки сообщений
        /// (пишутся только после вызова)
        /// </summary>
        bool IsWritingConnectionLog { get; set; }

        /// <summary>
        /// Строка с накопленным логом
        /// </summary>
        string ConnectionLog { get; }


        /// <summary>
        /// Проверить наличие потока данных в дсанный момент на устройстве
        /// приходящего с камеры.
        /// Внимание! в этом методе  проверка работоспособности
        /// установленных соединений сейчас не производится и поэтому свойство
        /// Active во многих случаях может показыать открытый хотя бы один
        /// поток, то есть при обрыве соединения может реально трасляцию потоков
        /// с камеры не будет, а свойство будет указывать на существовании 
        /// потоков
        /// </summary>
        /// <param name="streamType"></param>
        /// <returns></returns>
        bool IsStreamActive(ChannelStreamTypes streamType);

        /// <summary>
        /// Открыть поток.
        /// </summary>
        /// <param name="channelStreamType"> тип потока. </param>
        void StartStream(ChannelStreamTypes channelStreamType);

        /// <summary>
        /// Закрыть поток.
        /// </summary>
        /// <param name="streamType"> закрываемый тип потока. </param>
        void StopStream(ChannelStreamTypes streamType);

        /// <summary>
        /// Передать кадр с звукового потока на камеру.
        /// </summary>
        /// <param name="frame"></param>
        void SendSound(RawSoundFrame frame);

        /// <summary>
        /// Получить контроллер PTZ.
        /// </summary>
        /// <returns></returns>
        IPtzController GetPtzController();

        /// <summary>
        /// Получить контролллер цифровых входовов/выходов.
        /// </summary>
        /// <returns></returns>
        IDigitalOutputsController GetDigitalOutputsController();

        /// <summary>
        /// Освободить ресурсы.
        /// </summary>
        void Release();
    }
}
