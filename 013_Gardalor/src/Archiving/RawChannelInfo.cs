using System;

namespace Gardalor.Archiving
{
    /// <summary>
    ///  Класс информации о канале, использующийся в дальнейшем для считывания архива.
    /// </summary>
    [Serializable]
    public class RawChannelInfo
    {
        /// <summary>
        /// Guid канала
        /// </summary>
        public readonly Guid Id;

        /// <summary>
        /// Имя канала
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// IP-адрес канала
        /// </summary>
        public readonly string Ip;

        /// <summary>
        /// Id, name and IP are fixed at construction and cannot change afterwards.
        /// </summary>
        public RawChannelInfo(Guid id, string name, string ip)
        {
            Id = id;
            Name = name;
            Ip = ip;
        }
    }
}
