/*
 * Defines the XML shape of an archive fragment list: a container of fragments, each holding an id
 * and a time range, ordered by start time unless their ids match.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolveTro
{
    [XmlType(TypeName = "ArchiveFragmentsList")]
    public class FragmentsList

    {
        [XmlArray]
        public List<ArchiveFragment> Fragments = new List<ArchiveFragment>();
    }


    [XmlType(TypeName = "ArchiveFragment")]
    public class ArchiveFragment : IComparable<ArchiveFragment>
    {
        public Guid Id;
        public DateTime FromTime;
        public DateTime ToTime;

        public int CompareTo( ArchiveFragment other)
        {
            if (other == null)
            {
                return 1;
            }

            // Equal ids count as equal whatever their times; otherwise order follows FromTime, so
            // two different fragments with the same start compare as 0.
            if (Id == other.Id)
            {
                return 0;
            }

            return FromTime.CompareTo(other.FromTime);
        }
    }
}
