using System.Collections.Generic;

// Part of the Recar2.Algorithms library that the repository does not hold, written from its callers (045's
// KnownPlatesAlgorithm, 018's DecisionHelper).
namespace Recar2.Algorithms
{
    /// <summary>A plate of the user's list of known plates that recognized numbers are matched against.</summary>
    public class KnownPlate
    {
        public KnownPlate(string plate)
        {
            Plate = plate;
        }

        public string Plate { get; }

        public override string ToString() => Plate;
    }

    /// <summary>The source of the known plates; null or empty when there are none.</summary>
    public interface IKnownPlatesListProvider
    {
        IReadOnlyList<KnownPlate> KnownPlates { get; }
    }

    /// <summary>How alike two characters look, from 0 (not at all) to 1 (the same).</summary>
    public interface ICharSimilarityTable
    {
        double this[char char1, char char2] { get; }
    }
}
