using System;
using Gardalor;

/// <summary>
/// Поставщик преобразователей кадров.
/// </summary>
internal interface IFrameConverterProvider
{
    /// <summary>
    /// Returns a converter for the given source.
    /// </summary>
    FrameConverter GetConverter(ConverterSource source);
}

/// <summary>
/// Запрос интерфейса сервиса.
/// </summary>
internal interface IInterfaceQuery
{
    /// <summary>
    /// Returns false when the service does not provide the interface with the given id.
    /// </summary>
    bool TryGetInterface(Guid interfaceId, ServiceHandle handle);
}
