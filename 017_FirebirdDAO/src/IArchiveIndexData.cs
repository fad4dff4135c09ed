using System;
using System.Collections.Generic;

/// Архивный индекс
internal interface IArchiveIndexData
    { // Методы
        /// <summary>
        /// Holds the blocks of one index together with its raw byte form and timestamp.
        /// </summary>
        void SetTimestamp(DateTime p0);
        List<IFrameInterval> GetIntervals(); // Метод получения архивных фрагментов
        void AddInterval(IFrameInterval p0); // Метод добавления архивного фрагмента
        byte[] GetIndexBytes();
        void SetIndexBytes(byte[] p0);
    }
