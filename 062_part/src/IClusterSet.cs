/*
 * Contract for a cluster collection set up by width and height. It supports indexed or plain
 * adding, removal, merging a source into a target, lookup by index, storing and containment tests,
 * optionally within a rectangle.
 */
using System.Drawing;

public interface IClusterSet
{
    void Initialize(int width, int height);

    void Add(Cluster cluster, int index);

    void Add(Cluster cluster);

    void Remove(Cluster cluster);

    void Merge(Cluster target, Cluster source, int index);

    void Merge(Cluster target, Cluster source);

    Cluster GetCluster();

    int GetCount();

    Cluster GetClusterAt(int index);

    void Store(Cluster cluster);

    bool Contains(Cluster cluster);

    bool Contains(Cluster cluster, Rectangle area);
}
