/*
 * Contract for a collection of cluster items sized by width and height, with adding, removing,
 * moving, indexed reads, detaching and membership checks.
 */
using System.Drawing;
public interface IItemCollection
{
	void SetSize(int width, int height);

	void AddItem(ClusterItem item, int index);

	void AddItem(ClusterItem item);

	void RemoveItem(ClusterItem item);

	/// <summary>
	/// The AddItem and MoveItem overloads differ only by the extra integer index argument.
	/// </summary>
	void MoveItem(ClusterItem item, ClusterItem target, int index);

	void MoveItem(ClusterItem item, ClusterItem target);

	ClusterItem GetFirstItem();

	int GetItemCount();

	ClusterItem GetItemAt(int index);

	void Detach(ClusterItem item);

	bool Contains(ClusterItem item);

	bool Contains(ClusterItem item, Rectangle bounds);
}
