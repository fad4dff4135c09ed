/*
 * Holds face groups, records and their binary data together as one set; the getters hand back the
 * very lists the constructor received, so changes made through any property are seen by every
 * holder.
 */
using System.Collections.Generic;
using FaceRecognition.Common;
namespace FaceRecognition.Server.Common
{
	internal class FaceDataSet
	{
		private readonly List<FaceGroup> _groups;

		private readonly List<FaceRecord> _records;

		private readonly List<FaceRecordBinaryData> _binaryData;

		public List<FaceGroup> Groups
		{
			get
			{
				return _groups;
			}
		}

		public List<FaceRecord> Records
		{
			get
			{
				return _records;
			}
		}

		public List<FaceRecordBinaryData> BinaryData
		{
			get
			{
				return _binaryData;
			}
		}

		/// <summary>
		/// Arguments are not checked, so a null list passed here is returned as null by its
		/// property.
		/// </summary>
		public FaceDataSet(List<FaceGroup> groups, List<FaceRecord> records, List<FaceRecordBinaryData> binaryData)
		{
			_groups = groups;
			_records = records;
			_binaryData = binaryData;
		}
	}
}
