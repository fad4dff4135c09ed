/// <summary>
/// Collection contract for object handles: create, add, replace, remove and release them, read them
/// by position, and test membership, optionally within a rectangle.
/// </summary>
public interface IObjectList
	{
		void Update(int p0, int p1);

		void Add(ObjectHandle p0, int p1);

		void Add(ObjectHandle p0);

		void Remove(ObjectHandle p0);

		void Replace(ObjectHandle p0, ObjectHandle p1, int p2);

		void Replace(ObjectHandle p0, ObjectHandle p1);

		ObjectHandle CreateObject();

		int GetCount();

		ObjectHandle GetAt(int p0);

		void Release(ObjectHandle p0);

		bool Contains(ObjectHandle p0);

		bool Contains(ObjectHandle p0, System.Drawing.Rectangle p1);
	}
