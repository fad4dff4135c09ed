using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Primitives;

namespace Recar2.Algorithms
{
    /// <summary>
    /// Extensions for <see cref="CommonConstants"/>.
    /// </summary>
    public static class AlgorithmExtensions
    {
        /// <summary>
        /// Determines if <paramref name="symbol"/> is an unrecognized symbol.
        /// </summary>
        /// <remarks>
        /// See <see cref="CommonConstants.UnrecognizedSymbol"/> for details.
        /// </remarks>
        public static bool IsUnrecognized(this string symbol)
        {
            // Ordinal equality with the whole constant, so a string that merely contains the
            // marker among other characters is not treated as unrecognized.
            return symbol == CommonConstants.UnrecognizedSymbol;
        }

        /// <summary>
        /// Gets the number of recognized symbols.
        /// </summary>
        /// <param name="symbols">The enumerable collection of symbols.</param>
        public static int RecognizedSymbolCount(this IEnumerable<Symbol> symbols)
        {
            Verify.Argument.IsNotNull(symbols, nameof(symbols));

            return symbols.Count(sym => !IsUnrecognized(sym.Char));
        }

        /// <summary>
        /// Converts a symbol array into a string.
        /// </summary>
        public static string ToNumber(this Symbol[] symbols)
        {
            // Symbols with no Order are dropped, and the rest are joined in ascending Order.
            // OrderBy is stable, so equal orders keep their input order. For example, orders 2,
            // null, 0, 1 with chars C, X, A, B give "ABC". An empty array gives an empty result.
            return symbols
                .Where(s => s.Order.HasValue)
                .OrderBy(s => s.Order)
                .Aggregate(new StringBuilder(), (sb, s) => sb.Append(s.Char))
                .ToString();
        }

        /// <summary>
        /// Gets the symbol order for the symbol at <paramref name="position" />
        /// </summary>
        /// <returns>The required order or null if there's no symbol at <paramref name="position" />.</returns>
        public static int? GetOrder(this StencilSymbolLayout layout, int position)
        {
            Verify.Argument.IsNotNull(layout, nameof(layout));

            // An empty slot gives null through ?. here. The position is not range-checked;
            // HasPosition gives the valid range.
            return layout.Symbols[position]?.Order;
        }

        /// <summary>
        /// Gets the symbol's alphabet group for the symbol at <paramref name="position" />.
        /// </summary>
        public static AlphabetGroup GetAlphabetGroup(this StencilSymbolLayout layout, int position)
        {
            Verify.Argument.IsNotNull(layout, nameof(layout));
            // Unlike GetOrder, this needs a symbol present in the slot, because AlphabetGroup is
            // read without a null-conditional.
            return layout.Symbols[position].AlphabetGroup;
        }

        /// <summary>
        /// Gets the recognizer identifier for the symbol at <paramref name="position" />.
        /// </summary>
        public static string GetRecognizerIdForPosition(this StencilSymbolLayout layout, int position)
        {
            Verify.Argument.IsNotNull(layout, nameof(layout));
            return layout.Symbols[position].AlphabetGroup.RecognizerId;
        }

        /// <summary>
        /// Determines if layout has a symbol at <paramref name="position" />.
        /// </summary>
        public static bool HasPosition(this StencilSymbolLayout layout, int position)
        {
            Verify.Argument.IsNotNull(layout, nameof(layout));
            // Valid positions are 0 through Length - 1.
            return position >= 0 && position < layout.Symbols.Length;
        }

        /// <summary>
        /// Determines if the <paramref name="ch"/> is an unrecognized symbol.
        /// </summary>
        /// <remarks>
        /// See <see cref="CommonConstants.UnrecognizedSymbol"/> for details.
        /// </remarks>
        public static bool IsUnrecognized(this char ch)
        {
            // Only the first character of the constant is compared.
            return ch == CommonConstants.UnrecognizedSymbol[0];
        }

        /// <summary>
        /// Checks if the <paramref name="symbol"/> is among those in the symbol's container:
        /// <list type="bullet">
        /// <item><paramref name="stencil"/> if the type of <paramref name="position"/> is <see cref="PlateStencil"/>;</item>
        /// <item><paramref name="layout"/> if the type of <paramref name="position"/> is <see cref="StencilSymbolLayout"/>.</item>
        /// </list>
        /// For each symbol in the container finds a corresponding <see cref="AlphabetGroup"/> and checks
        /// that <paramref name="symbol"/> is contained within the group.
        /// </summary>
        /// <param name="layout">Symbol layout</param>
        /// <param name="symbol">The symbol to check.</param>
        /// <param name="position">Symbol position, i.e. its index in the corresponding collection.</param>
        /// <returns>
        /// <list type="bullet">
        /// <item><c>true</c> if the symbol is correct or unrecognized.</item>
        /// <item><c>false</c> if the symbol is not among those in the alphabet group.</item>
        /// </list>.
        /// </returns>
        /// <remarks>
        /// See <see cref="CommonConstants.UnrecognizedSymbol"/> for details.
        /// </remarks>
        public static bool IsCorrectSymbol(this StencilSymbolLayout layout, string symbol, int position)
        {
            Verify.Argument.IsNotNull(layout, nameof(layout));
            Verify.Argument.IsNeitherNullNorEmpty(symbol, nameof(symbol));

            // An unrecognized symbol is accepted before the layout is indexed, so for it the
            // position is never looked up and is not range-checked.
            return symbol.IsUnrecognized() || layout.Symbols[position].AlphabetGroup.Contains(symbol);
        }

        /// <summary>
        /// Checks if the <paramref name="symbol"/> is among those in the symbol's container:
        /// <list type="bullet">
        /// <item><paramref name="stencil"/> if the type of <paramref name="position"/> is <see cref="PlateStencil"/>;</item>
        /// <item><paramref name="layout"/> if the type of <paramref name="position"/> is <see cref="StencilSymbolLayout"/>.</item>
        /// </list>
        /// For each symbol in the container finds a corresponding <see cref="AlphabetGroup"/> and checks
        /// that <paramref name="symbol"/> is contained within the group.
        /// </summary>
        /// <param name="stencil">Plate stencil</param>
        /// <param name="symbol">The symbol to check.</param>
        /// <param name="position">Symbol position, i.e. its index in the corresponding collection.</param>
        /// <returns>
        /// <list type="bullet">
        /// <item><c>true</c> if the symbol is correct or unrecognized.</item>
        /// <item><c>false</c> if the symbol is not among those in the alphabet group.</item>
        /// </list>.
        /// </returns>
        /// <remarks>
        /// See <see cref="CommonConstants.UnrecognizedSymbol"/> for details.
        /// </remarks>
        public static bool IsCorrectSymbol(this PlateStencil stencil, string symbol, int position)
        {
            Verify.Argument.IsNotNull(stencil, nameof(stencil));
            Verify.Argument.IsNeitherNullNorEmpty(symbol, nameof(symbol));

            // Same short-circuit as the layout overload: the position is only used when the symbol
            // is recognized.
            return symbol.IsUnrecognized() || stencil.Symbols[position].AlphabetGroup.Contains(symbol);
        }

        /// <summary>
        /// Converts integer points into floating-point ones using implicit convversion operator
        /// from <see cref="Dalledor.Primitives.Point"/> to <see cref="Dalledor.Primitives.PointF"/>.
        /// </summary>
        public static PointF[] ToFloat(this Point[] points)
        {
            // Returns a new array of the same length. Array.ConvertAll throws
            // ArgumentNullException for a null array.
            return Array.ConvertAll(points, p => (PointF) p);
        }

        /// <summary>
        /// Converts a rectangle into an array of points,
        /// each corresponds to a corner of the rectangle.
        /// </summary>
        /// <remarks>The points collection is ordered clockwise from left-top.</remarks>
        public static Point[] ToPoints(this Rectangle rect)
        {
            // The clockwise order holds for image coordinates, where y grows downward.
            return new[]
                   {
                       new Point(rect.X, rect.Y),     // Top-left
                       new Point(rect.Right, rect.Y), // Top-right
                       new Point(rect.Right, rect.Bottom), // Bottom-right
                       new Point(rect.X, rect.Bottom)  // Bottom-left
                   };
        }
    }
}
