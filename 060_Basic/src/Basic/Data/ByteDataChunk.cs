using System;

namespace Basic.Data
{
    /// <summary>
    /// Класс который представляет из себя кусок данных содержащихся в массиве байтов
    /// </summary>
    public class ByteDataChunk : DataChunk<byte>
    {
        /// <summary>
        /// Создать <see cref="ByteDataChunk"/>
        /// </summary>
        public ByteDataChunk()
        {
        }

        /// <summary>
        /// Создать с буфером
        /// </summary>
        /// <param name="bytes"></param>
        public ByteDataChunk(byte[] bytes)
            : base(bytes, 0, bytes.Length)
        {
        }

        /// <summary>
        /// Создаёт <see cref="ByteDataChunk"/>
        /// </summary>
        /// <param name="chunkBuffer">Буфер данных</param>
        /// <param name="beginOffset">Смещение полезных данных в начале буфера</param>
        /// <param name="length">Длина полезных данных</param>
        public ByteDataChunk(byte[] chunkBuffer, int beginOffset, int length)
            :
                base(chunkBuffer, beginOffset, length)
        {
        }

        /// <summary>
        /// Объединить этот буфер с другим и вернуть результат
        /// </summary>
        /// <param name="otherByteDataChunk">Другой буффер</param>
        /// <returns>Результат объединения</returns>
        public ByteDataChunk Concat(ByteDataChunk otherByteDataChunk)
        {
            
            // The result has its own buffer starting at offset 0, and neither input is modified.
            ByteDataChunk retVal = new ByteDataChunk(new byte[Length + otherByteDataChunk.Length]);
            
            System.Buffer.BlockCopy(Buffer, this.BeginOffset, retVal.Buffer, retVal.BeginOffset, this.Length);
            // The second chunk goes right after the first: 3 bytes plus 2 bytes give a 5-byte
            // buffer with the second part starting at index 3.
            System.Buffer.BlockCopy(otherByteDataChunk.Buffer, otherByteDataChunk.BeginOffset, retVal.Buffer, this.Length, otherByteDataChunk.Length);
            return retVal;
        }
    }

    /// <summary>
    /// Кусочек символьных данных
    /// </summary>
    public class CharDataChunk : DataChunk<char>
    {
        /// <summary>
        /// Создаёт <see cref="CharDataChunk"/>
        /// </summary>
        /// <param name="chunkBuffer">Буфер данных</param>
        /// <param name="beginOffset">Смещение полезных данных в начале буфера</param>
        /// <param name="length">Длина полезных данных</param>
        public CharDataChunk(char[] chunkBuffer, int beginOffset, int length)
            :
                base(chunkBuffer, beginOffset, length)
        {
        }
    }
}
