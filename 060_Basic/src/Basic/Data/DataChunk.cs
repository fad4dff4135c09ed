using System;

namespace Basic.Data
{
    /// <summary>
    /// Описывает часть данных, которая может входить в величину, занимаемую в памяти
    /// В тех случаях, когда нужно не копировать данные, а просто задать диапозон индексов;
    /// Т.е. сэмулировать большой буффер. Используя однин буффер и основываясь на этом описании данных
    /// , необходимо распарсить его в Т.е. массив из T, занимающих мало места в памяти,
    /// работа с ними ничем не будет отличатся от работы с обычным массивом
    /// </summary>
    /// <typeparam name="T">Любой тип</typeparam>
    public abstract class DataChunk<T>
    {
        /// <summary>
        /// Смещение начала значимого описываемого участка данных в массиве
        /// </summary>
        public int BeginOffset { get; set; }

        /// <summary>
        /// Длина значимого описываемого участка данных в массиве
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Буфер данных
        /// </summary>
        public T[] Buffer { get; set; }

        /// <summary>
        /// Создаёт <see cref="DataChunk{T}"/>
        /// </summary>
        protected DataChunk()
        {
        }

        /// <summary>
        /// Создаёт <see cref="DataChunk{T}"/> по массиву
        /// </summary>
        /// <param name="chunkBuffer">Буфер данных</param>
        protected DataChunk(T[] chunkBuffer)
        {
            // The array is stored by reference, not copied, so changes are shared with the caller.
            Buffer = chunkBuffer;
            BeginOffset = 0;
            Length = chunkBuffer.Length;
        }

        /// <summary>
        /// Создаёт <see cref="DataChunk{T}"/>
        /// </summary>
        /// <param name="chunkBuffer">Буфер данных</param>
        /// <param name="beginOffset">Смещение полезных данных в начале буфера</param>
        /// <param name="length">Длина полезных данных</param>
        protected DataChunk(T[] chunkBuffer, int beginOffset, int length)
        {
            Buffer = chunkBuffer;
            BeginOffset = beginOffset;
            // Offset and length are not checked against the buffer here. Errors appear only on
            // access.
            Length = length;
        }

        /// <summary>
        /// Получить данные по смещению
        /// </summary>
        /// <param name="innerOffset">Смещение данных исходя из BeginOffset</param>
        /// <returns>Данные хранящиеси по смещению относительно BeginOffset</returns>
        public T this[int innerOffset]
        {
            get
            {
                // innerOffset is relative to BeginOffset: with BeginOffset 4, this[2] reads
                // Buffer[6].
                if (innerOffset >= Length)
                {
                    throw new IndexOutOfRangeException("innerOffset");
                }
                return Buffer[BeginOffset + innerOffset];
            }
            set
            {
                // The setter does not check innerOffset against Length.
                Buffer[BeginOffset + innerOffset] = value;
            }
        }
    }
}
