using System;
using System.Threading;

namespace Gardalor
{
   /// <summary>
   /// Класс пользовательских буферов данных
   /// </summary>
   /// <typeparam name="T"> любой не абстрактный тип данных. </typeparam>
    public class ReusableArray<T> : IReleasable
    {
        /// <summary>
        /// Буфер данных под нутром.
        /// </summary>
        protected T[] RawData;
        /// <summary>
        /// Смещение внутреннего буфера.
        /// </summary>
        protected int RawOffset;
        /// <summary>
        /// Длина данных во внутреннем буфере.
        /// </summary>
        protected int RawLength;
        /// <summary>
        /// Класс хранилища буферов.
        /// </summary>
        protected readonly IReusableStorage<T> Storage;
        /// <summary>
        /// Число образцов данного буфера в данный момент времени.
        /// </summary>
        protected int ConsumersCount;

        /// <summary>
        /// Смещение данных в буфере.
        /// </summary>
        public int Offset { get { return RawOffset; } }
        /// <summary>
        /// Длина данных в буфере.
        /// </summary>
        public int Length { get { return RawLength; } }
        /// <summary>
        /// Данные в буфере.
        /// </summary>
        public T[] Data { get { return RawData; } }
        /// <summary>
        /// Размер буфера выделенного массива данных во внутреннем хранилище SDK.
        /// </summary>
        public int Capacity { get { return RawData.Length; } }

        /// <summary>
        /// Получить значение из буфера с индексом
        /// </summary>
        /// <param name="i"> индекс значения </param>
        /// <returns></returns>
        public T this[int i]
        {
            // Indices are relative to RawOffset, so index 0 is RawData[RawOffset]; bounds are
            // checked only against the whole array.
            get { return RawData[RawOffset + i]; }
            set { RawData[RawOffset + i] = value; }
        }

        /// <summary>
        /// Конструктор для "не управляемого" ("резиновый буфер")
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="offset">Смещение в данных во готового буфера</param>
        /// <param name="length">Длина данных в готового буфера </param>
        public ReusableArray(T[] data, int offset, int length)
        {
            // Wraps an existing array with no storage, so releasing it never returns anything to a
            // pool.
            if (data == null)
                throw new ArgumentNullException("data");

            RawData = data;
            RawOffset = offset;
            RawLength = length;
        }

        /// <summary>
        /// Конструктор для "не управляемого"("резиновый буфер") ("резиновый буфер")
        /// </summary>
        /// <param name="data">Данные</param>
        public ReusableArray(T[] data)
        {
            // The length is the full array length and the offset is 0.
            if (data == null)
                throw new ArgumentNullException("data");

            RawData = data;
            RawOffset = 0;
            RawLength = data.Length;
        }

        /// <summary>
        /// Конструктор "управляемого" буфера байтов из хранилица.
        /// </summary>
        /// <param name="storage"> хранилище буферов. </param>
        /// <param name="size"> размер буфера. </param>
        public ReusableArray(IReusableStorage<T> storage, int size)
        {
            // Starts with one consumer; the buffer goes back to storage when the count drops to
            // zero.
            if (storage == null)
                throw new ArgumentNullException("storage");

            Storage = storage;
            RawData = storage.AcquireData(size);
            RawOffset = 0;
            // Length is the requested size, while Capacity can be larger because the pool may hand
            // out a bigger array.
            RawLength = size;

            AddConsumers(1);
        }

        /// <summary>
        /// Установить новую длину данных.
        /// </summary>
        /// <param name="newLength"> новая длина данных </param>
        public void SetLength(int newLength)
        {
            // Checked against the whole array and not against the offset, so offset plus length
            // can run past the end.
            if (newLength < 0 || newLength > RawData.Length)
                throw new ArgumentOutOfRangeException("newLength");

            RawLength = newLength;
        }

        /// <summary>
        /// Установить новое смещение данных.
        /// </summary>
        /// <param name="newOffset"> новое смещение данных. </param>
        public void SetOffset(int newOffset)
        {
            if (newOffset < 0 || newOffset > RawData.Length)
                throw new ArgumentOutOfRangeException("newOffset");

            RawOffset = newOffset;
        }

        /// <summary>
        /// Проверка возможности добавления данных в буфер.
        /// </summary>
        /// <returns> возвращает true если буфер не заполнен. </returns>
        public bool CanAdd()
        {
            // Compares the length with the array size and ignores RawOffset.
            return RawLength < RawData.Length;
        }

        /// <summary>
        /// Добавить очередной элемент в буфер.
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            if (!CanAdd())
                throw new Exception("Can't add");

            // Writes at RawLength, counted from the start of the array rather than from Offset.
            RawData[RawLength] = item;
            ++RawLength;
        }

        /// <summary>
        /// Создать копию буфера данных.
        /// </summary>
        /// <param name="newCapacity"> размер буфера. </param>
        /// <returns></returns>
        public ReusableArray<T> GetCopy(int newCapacity)
        {
            // Example: with a length of 100, newCapacity 50 copies 50 items, and newCapacity 200
            // copies 100 into an array of 200.
            var tmp = new T[newCapacity];

            var dataLen = newCapacity;
            if (dataLen > RawLength)
                dataLen = RawLength;

            Array.Copy(RawData, RawOffset, tmp, 0, dataLen);

            // The copy is unmanaged, with no storage and no consumer count.
            return new ReusableArray<T>(tmp, 0, dataLen);
        }

        #region Implementation of IReleasable
        /// <summary>
        /// Функция добавления числа "потребителей" буфера.
        /// </summary>
        /// <param name="cnt"></param>
        public void AddConsumers(int cnt)
        {
            // Atomic, so it is safe from several threads.
            Interlocked.Add(ref ConsumersCount, cnt);
        }

        /// <summary>
        /// Функция удаления "потребителя" буфера.
        /// </summary>
        /// <param name="cnt"></param>
        public void DelConsumers(int cnt)
        {
            // Decrements by cnt; the buffer is returned only when the count
            // reaches exactly zero.
            if(Interlocked.Add(ref ConsumersCount, -cnt) == 0)
                ReleaseData();
        }
        #endregion

        /// <summary>
        /// Функция возврата буфера в объект хранилища.
        /// </summary>
        protected void ReleaseData()
        {
            // Unmanaged arrays have no storage, so nothing is returned for them.
            if(Storage != null)
                Storage.ReleaseData(RawData);
        }
    }
}
