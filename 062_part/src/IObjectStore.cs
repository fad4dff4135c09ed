/*
 * Contract for a sized collection of object references with insertion at an optional position,
 * removal, replacement, indexed and current access, push, and containment checks, optionally
 * within a rectangle.
 */
using System.Drawing;

public interface IObjectStore
{
	void Initialize(int width, int height);
	void Insert(ObjectRef obj, int position);
	void Insert(ObjectRef obj);
	void Remove(ObjectRef obj);
	void Replace(ObjectRef oldObj, ObjectRef newObj, int position);
	void Replace(ObjectRef oldObj, ObjectRef newObj);
	ObjectRef GetCurrent();
	int GetCount();
	ObjectRef GetAt(int index);
	void Push(ObjectRef obj);
	bool Contains(ObjectRef obj);
	bool Contains(ObjectRef obj, Rectangle r);
}
