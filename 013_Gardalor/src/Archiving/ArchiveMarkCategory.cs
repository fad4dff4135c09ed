using System;

namespace Gardalor.Archiving
{
    /// <summary>A category that an operator gives to a mark in the archive (kept in the configuration).</summary>
    [Serializable]
    public class ArchiveMarkCategory
    {
        /// <summary>The id of the built-in "important" category.</summary>
        public static readonly Guid ImportantMarkId = new Guid("9A1B8C52-4F3E-4C0B-9D8A-6E2F1B7C3D40");

        public ArchiveMarkCategory()
        {
        }

        public ArchiveMarkCategory(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
