using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor
{
    /// <summary>
    /// DeviceStorageType is a flags value, so SD, DVR or both can be set together.
    /// </summary>
    public interface IChannelDescription :ISecObjectOrChanelDescription
    {
        /// <summary>
        /// Показывает, используется ли архив устройства
        /// </summary>
        bool IsUseDeviceArchive { get; }

        /// <summary>
        /// Id типа устройства
        /// </summary>
        Guid DevTypeId { get; }

        /// <summary>
        /// Нужно ли синхронизировать с DVR-кой архив
        /// </summary>
        bool DeviceArchiveSynchronization { get; }

        /// <summary>
        /// Что за устройство - DVR или SD (битовая маска) - может быть одно из состояний (SD или DVR) или же обе вместе
        /// </summary>
        DeviceStorageType DeviceStorageType { get; }

        /// <summary>
        /// Сохраняет ли сервер архив для этого устройства вообще
        /// </summary>
        bool ArchiveEnabled { get; }

        /// <summary>
        /// Нужно ли индексировать ?
        /// </summary>
        bool IsIndexatorEnabled { get; }

        /// <summary>
        /// Нужен ли интерактивный поиск
        /// </summary>
        bool IsInteractiveSearchEnabled { get; }

        /// <summary>
        /// Выключили ли устройство ?
        /// </summary>
        bool IsDisabled { get; }

        /// <summary>
        /// The exact meaning of this value is not described here.
        /// </summary>
        int AnalyzeTemp { get; }

        /// <summary>
        /// Нужно ли проверять лица ?
        /// </summary>
        bool IsFaceDetectorEnabled { get; }

        /// <summary>
        /// Дополнительное имя устройства
        /// </summary>
        string OptionalDeviceName { get; }

        /// <summary>
        /// Поддерживает ли устройство PTZ-команды
        /// </summary>
        bool IsPTZ { get; }

        /// <summary>
        /// Включён ли звук на устройстве в отображении на клиенте
        /// </summary>
        bool IsSoundOn { get; }

        /// <summary>
        /// Включён ли звук на записи
        /// </summary>
        bool IsSoundRecOn { get; }

        /// <summary>
        /// Можно ли передавать звук на это устройство
        /// </summary>
        bool IsTransmitSoundOn { get; }

        /// <summary>
        /// Нужно ли пытаться использовать дополнительный (меньший по размерам) поток для воспроизведения видео
        /// </summary>
        bool UseAlternativeStream { get; }

        /// <summary>
        /// Нужно ли применять деинтерлейсинг к основному потоку видео
        /// </summary>
        bool UseDeinterlacing { get; }

        /// <summary>
        /// IP-адрес устройства
        /// </summary>
        string Ip { get; }

        /// <summary>
        /// Список аналитиков, подключенных к каналу
        /// </summary>
        List<Guid> AttachedAnalysts { get; }

        /// <summary>
        /// Использовать ли альтернативный декодер
        /// </summary>
        bool? IsUseAlternativeDecoder { get; }

        /// <summary>
        /// IP-адрес и порт
        /// </summary>
        string IpAndPort { get; }

        /// <summary>
        /// Режим поворота для основного потока на клиенте
        /// </summary>
        Gardalor.Config.RotationModes MainStreamRotationMode { get; }

        /// <summary>
        /// Режим поворота для дополнительного потока на клиенте
        /// </summary>
        Gardalor.Config.RotationModes AltStreamRotationMode { get; }

        /// <summary>
        /// Тип стрима, который будет писаться в архив.
        /// </summary>
        StreamTypes ArchiveStreamType { get; }

        /// <summary>
        /// Пароль для устройства
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Логин для устройства
        /// </summary>
        string Login { get; }
    }
}
