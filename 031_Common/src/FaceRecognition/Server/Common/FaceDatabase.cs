namespace FaceRecognition.Server.Common
{
    using System.Collections.Generic;

    using FaceRecognition.Common;

    internal class FaceDatabase
    {

        /// <summary>
        ///     Новые и обновленные группы в базе данных
        /// </summary>
        private readonly List<FaceGroup> _groups;

        /// <summary>
        ///     Новые и обновленные записи в базе данных
        /// </summary>
        private readonly List<FaceRecord> _records;

        /// <summary>
        ///     Новые и обновленные данные записи в базе данных
        /// </summary>
        private readonly List<FaceRecordBinaryData> _binaryRecords;

        /// <summary>
        /// Stores the three lists as given, with no copy and no null check, so a null argument
        /// stays null and later changes by the caller show through here.
        /// </summary>
        public FaceDatabase(List<FaceGroup> groups, List<FaceRecord> records, List<FaceRecordBinaryData> binaryRecords)
        {
            _groups = groups;
            _records = records;
            _binaryRecords = binaryRecords;
        }

        /// <summary>
        /// Each property returns the same list instance, so callers that add or remove items change
        /// the shared data.
        /// </summary>
        public List<FaceGroup> Groups => _groups;

        public List<FaceRecord> Records => _records;

        public List<FaceRecordBinaryData> BinaryRecords => _binaryRecords;

    }
}
