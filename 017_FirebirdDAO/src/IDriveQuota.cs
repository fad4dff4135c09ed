/*
 * Gets and sets a usage value per drive Guid, and recalculates the whole set.
 */
using System;

internal interface IDriveQuota
{
    long GetUsage( Guid guid );

    void SetUsage( Guid guid, long usage );

    void Recalculate();
}
