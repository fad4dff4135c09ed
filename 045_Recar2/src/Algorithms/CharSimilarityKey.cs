using System;
using System.Collections.Generic;

namespace Recar2.Algorithms
{
    /// <summary>
    ///   Ключ для хранения в словаре.
    /// </summary>
    internal struct CharSimilarityKey : IEquatable<CharSimilarityKey>
    {
        private sealed class KeyComparer : IEqualityComparer<CharSimilarityKey>
        {
            public bool Equals(CharSimilarityKey x, CharSimilarityKey y)
            {
                // The equality and hash calls go straight to the struct, so a dictionary using
                // this comparer never boxes the key.
                return x == y;
            }

            public int GetHashCode(CharSimilarityKey obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        ///   Инициализирует новый экземпляр структуры <see cref="CharSimilarityKey"/>.
        /// </summary>
        public CharSimilarityKey(char char1, char char2)
        {
            Char1 = char1;
            Char2 = char2;
        }

        /// <summary>
        ///   Возвращает или задает компонент ключа, отвечающий за символ 1.
        /// </summary>
        public char Char1 { get; }

        /// <summary>
        ///   Возвращает или задает компонент ключа, отвечающий за символ 2.
        /// </summary>
        public char Char2 { get; }

        public static bool operator ==(CharSimilarityKey left, CharSimilarityKey right)
        {
            return left.Char1 == right.Char1 && left.Char2 == right.Char2;
        }

        public static bool operator !=(CharSimilarityKey left, CharSimilarityKey right)
        {
            return left.Char1 != right.Char1 || left.Char2 != right.Char2;
        }

        /// <inheritdoc />
        public override int GetHashCode() => (Char1 << 16) | Char2;

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if(!(obj is CharSimilarityKey))
                return false;
            // This is the only path that boxes; the IEquatable overload and the comparer avoid it.
            return this == (CharSimilarityKey) obj;
        }

        /// <inheritdoc />
        public bool Equals(CharSimilarityKey other) => this == other;

        /// <inheritdoc />
        public override string ToString() => $"({Char1}, {Char2})";

        /// <summary>
        ///   Возвращает специальный компаратор (требуется для оптимизации,
        ///   т.к. дефолтный вариант преобразовывает (boxing) структуру в объект).
        /// </summary>
        public static IEqualityComparer<CharSimilarityKey> EqualityComparer { get; } = new KeyComparer();
    }
}
