using System;
using FirebirdSql.Data.FirebirdClient;
using Gardalor.Analysis.TrackerNS;

/// <summary>
/// Base for the track search procedures; each subclass supplies the procedure name, its create
/// script, the call format and the event type it reads.
/// </summary>
public abstract class TrackIndexQuery
{
    protected abstract string CommandFormat { get; }

    public abstract string ProcedureName { get; }

    protected abstract string CreateScript { get; }

    public abstract Guid EventTypeId { get; }

    /// <summary>
    /// Selects the track query set for the archive
    /// </summary>
    /// <param name="index">Does archive support track index data?</param>
    /// <returns>Track query set</returns>
    public static TrackIndexQuery Create(Boolean index)
    {
        // A true flag picks the variant whose procedure also returns the stored motion object
        // data.
        if(index == true)
             return new IndexedTrackQuery();

         return new PlainTrackQuery();
    }

    public void CreateProcedure(FbCommand command, Guid id, _VZz5iaFX9IyTteiI98A25Juojwb context)
    {
        // The script uses CREATE OR ALTER, so running it again replaces the procedure instead of
        // failing.
        command.CommandText = this.CreateScript;
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// The plain variant has no index data, so it yields null here.
    /// </summary>
    public virtual Byte[] GetIndexFromEvent(TrackElementEvent trackElementEvent) => null;
}
