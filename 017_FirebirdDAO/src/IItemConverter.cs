/*
 * Converts a SourceItem into a ConvertedItem.
 */
using System;

internal interface IItemConverter
    {
        ConvertedItem Convert(SourceItem p0);
    }
