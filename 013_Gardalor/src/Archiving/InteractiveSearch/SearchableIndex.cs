using System;

namespace Gardalor.Archiving.InteractiveSearch
{
    /// <summary>
    /// An index of an object that a search compares with other indexes.
    /// </summary>
    public abstract class SearchableIndex
    {
        /// <summary>
        /// Puts the distance between this index and the searched one into distance (0 is equal) and
        /// tells whether it is within the search threshold.
        /// </summary>
        public abstract bool Search(IndexatorSearchParams searchParams, ref double distance);
    }

    /// <summary>
    /// An index over a feature descriptor.
    /// </summary>
    public class DescriptorIndex : SearchableIndex
    {
        public DescriptorIndex(float[] descriptor)
        {
            Descriptor = descriptor;
        }

        public float[] Descriptor { get; private set; }

        /// <summary>
        /// Distance |a - b| / (|a| + |b|), from 0 (equal) to 1 (opposite); descriptors of other
        /// lengths or without values are at distance 1.
        /// </summary>
        public override bool Search(IndexatorSearchParams searchParams, ref double distance)
        {
            var other = searchParams.Index as DescriptorIndex;
            distance = 1;
            if (other?.Descriptor == null || Descriptor == null || other.Descriptor.Length != Descriptor.Length)
                return false;
            double diff = 0, norm1 = 0, norm2 = 0;
            for (int i = 0; i < Descriptor.Length; i++)
            {
                diff += (Descriptor[i] - other.Descriptor[i]) * (Descriptor[i] - other.Descriptor[i]);
                norm1 += Descriptor[i] * Descriptor[i];
                norm2 += other.Descriptor[i] * other.Descriptor[i];
            }
            double norms = Math.Sqrt(norm1) + Math.Sqrt(norm2);
            distance = norms > 0 ? Math.Sqrt(diff) / norms : 0;
            return distance <= searchParams.Threshold;
        }
    }

    public class IndexatorSearchParams
    {
        public IndexatorSearchParams(SearchableIndex index, double threshold)
        {
            Index = index;
            Threshold = threshold;
        }

        /// <summary>
        /// The index searched for.
        /// </summary>
        public SearchableIndex Index { get; private set; }

        /// <summary>
        /// Largest distance that counts as found.
        /// </summary>
        public double Threshold { get; private set; }

        public bool StrongSearch { get; set; }
    }
}
