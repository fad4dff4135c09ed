using System;
using System.Collections.Generic;

internal interface IFrameSelector
    { 
        /// <summary>
        /// Picks the block from the list that matches the time and numeric tolerance; the bool
        /// reports whether one was found.
        /// </summary>
        bool TryFindInterval(List<IFrameInterval> p0, DateTime p1, double p2, out IFrameInterval p3); // Метод определения блока (возвращается результат)
    }
