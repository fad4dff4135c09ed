/*
 * Holds one final recognized character: its text, optional order, bounding rectangle, confidence
 * and recognition source, plus a private three-state status. The status is fixed when the object
 * is built: the public constructor gives Recognized and CreateUnrecognized gives Unrecognized.
 * Undefined comes only from the static Undefined instance and its copies. Relocate and both Clone
 * overloads copy every field and keep the status, changing only the bounds or the order. Equality
 * and hashing use only Char and Bounds, so confidence, order and source never affect them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Primitives;

namespace Recar2.Algorithms
{
    /// <summary>
    ///     Окончательный символ.
    /// </summary>
    [DebuggerDisplay("'{Char}', order: {Order}, confidence: {Confidence}")]
    public sealed class Symbol : IEquatable<Symbol>, ICloneable
    {
        private enum Status
        {
            Undefined,
            Unrecognized,
            Recognized
        }

        public enum RecogSource
        {
            Unknown,
            Prerecog,
            Model,
            Neuronet,
            Replaced
        }

        /// <summary>
        /// Shared sentinel with zero confidence, null order, an empty rectangle and an unknown
        /// source.
        /// </summary>
        public static readonly Symbol Undefined = new Symbol(CommonConstants.UndefinedSymbol,
            null, Rectangle.Empty, 0, Status.Undefined, RecogSource.Unknown);

        private readonly Status _status;

        private Symbol(string @char, int? order, Rectangle bounds, double confidence, Status status, RecogSource source)
        {
            Char = @char;
            Order = order;
            Bounds = bounds;
            Confidence = confidence;

            _status = status;
            Source = source;
        }

        public static Symbol CreateUnrecognized(int? order, Rectangle rect)
        {
            return new Symbol(CommonConstants.UnrecognizedSymbol,
                order, rect, 0, Status.Unrecognized, RecogSource.Unknown);
        }

        public bool IsUndefined
        {
            get { return _status == Status.Undefined; }
        }

        public bool IsUnrecognized
        {
            get { return _status == Status.Unrecognized; }
        }

        public bool IsRecognized
        {
            get { return _status == Status.Recognized; }
        }

        public string Char { get; }

        public int? Order { get; }

        public Rectangle Bounds { get; }

        public double Confidence { get; set; }

        public RecogSource Source { get; set; }

        public Symbol(string @char, int? order, Rectangle bounds, double confidence, RecogSource source = RecogSource.Unknown)
            : this(@char, order, bounds, confidence, Status.Recognized, source)
        {
            // The check runs after the chained constructor has assigned the fields. It stops the
            // unrecognized marker from getting Recognized status, so that marker must come from
            // CreateUnrecognized.
            Verify.Argument.IsTrue(@char != CommonConstants.UnrecognizedSymbol, "char");
        }

        public Symbol Relocate(Rectangle rect)
        {
            return new Symbol(Char, Order, rect, Confidence, _status, Source);
        }

        #region instance methods and overrides

        public bool Equals(Symbol other)
        {
            // When other is null and Char is not, the left comparison is false, and
            // short-circuiting skips the Bounds access.
            return other?.Char == Char && other.Bounds.Equals(Bounds);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Symbol;

            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal symbols hash alike. The
            // unchecked block lets the multiply by 397 wrap on overflow.
            return unchecked (Bounds.GetHashCode() * 397) ^ Char.GetHashCode();
        }

        public void SetConfidence(double value)
        {
            // Rejects values outside 0 to 1 before assigning; the Confidence setter itself has no
            // such check.
            Verify.Argument.IsInRange(0, value, 1, "value");
            Confidence = value;
        }

        public override string ToString()
        {
            // The invariant culture keeps the decimal point fixed, and confidence prints with five
            // decimals, so 0.5 becomes 0.50000.
            return string.Format(CultureInfo.InvariantCulture, "'{0}', {1:0.00000}, {2}",
                Char, Confidence, Bounds);
        }

        #endregion

        #region copy

        public Symbol Clone()
        {
            return new Symbol(Char, Order, Bounds, Confidence, _status, Source);
        }

        /// <summary>
        /// Same copy as Clone(), but with a new order, which may be null.
        /// </summary>
        public Symbol Clone(int? order)
        {
            return new Symbol(Char, order, Bounds, Confidence, _status, Source);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
