using System;
using System.Collections.Generic;
using System.Linq;

// Part of the Recar2.Algorithms library that the repository does not hold, written from its callers in 045: the
// layout of a plate type ("stencil") as a row of symbol positions, each taking the symbols of one alphabet group.
namespace Recar2.Algorithms
{
    /// <summary>The symbols that may stand at a position, and the recognizer that reads them.</summary>
    public sealed class AlphabetGroup
    {
        private readonly HashSet<string> _symbols;

        public AlphabetGroup(string recognizerId, IEnumerable<string> symbols)
        {
            RecognizerId = recognizerId;
            _symbols = new HashSet<string>(symbols ?? Enumerable.Empty<string>());
        }

        public string RecognizerId { get; }

        public bool Contains(string symbol) => _symbols.Contains(symbol);
    }

    /// <summary>One position of a stencil: its order in the plate's text and its alphabet group.</summary>
    public sealed class StencilSymbol
    {
        public StencilSymbol(int? order, AlphabetGroup alphabetGroup)
        {
            Order = order;
            AlphabetGroup = alphabetGroup;
        }

        public int? Order { get; }

        public AlphabetGroup AlphabetGroup { get; }
    }

    /// <summary>The positions of a stencil as they stand on the plate; an empty slot is null.</summary>
    public class StencilSymbolLayout
    {
        public StencilSymbolLayout(StencilSymbol[] symbols)
        {
            Symbols = symbols ?? new StencilSymbol[0];
        }

        public StencilSymbol[] Symbols { get; }
    }

    /// <summary>A plate type of a model: its positions; a stencil without positions is undefined.</summary>
    public sealed class PlateStencil : StencilSymbolLayout
    {
        public static readonly PlateStencil Undefined = new PlateStencil(null, null, null);

        public PlateStencil(string modelId, string name, StencilSymbol[] symbols)
            : base(symbols)
        {
            ModelId = modelId;
            Name = name;
        }

        public string ModelId { get; }

        public string Name { get; }

        public bool IsDefined => Symbols.Length != 0;

        public int SymbolCount => Symbols.Length;

        /// <summary>A number is correct when it has a symbol for each position and each symbol belongs to its position's group.</summary>
        public bool IsCorrectNumber(string number)
        {
            if (number == null || number.Length != SymbolCount)
                return false;
            for (var i = 0; i < number.Length; i++)
            {
                if (!this.IsCorrectSymbol(number[i].ToString(), i))
                    return false;
            }
            return true;
        }

        public override string ToString() => Name ?? string.Empty;
    }

    public enum LocalizationStrategy
    {
        Base,
        PreLocalization,
        Lite,
    }

    public enum ImageResizingStrategy
    {
        None,
        Preferred,
    }

    public enum VideoChannelMode
    {
        Default,
        Normal,
        ForcedRealTime,
        Tablet,
    }
}
