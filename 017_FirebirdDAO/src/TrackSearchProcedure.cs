/*
 * Builds and runs Firebird stored procedures that find track elements whose move from one position
 * to the next crosses a given line segment. Create picks one of two subclasses: one reads track
 * elements alone, the other joins each element to its motion object records and also returns their
 * DATA blob. CreateDatabase creates the database file, runs the schema's table statements, and
 * then installs both procedures, which read those tables. ExecuteSearch fills a subclass's call
 * format and returns a reader over the matching rows. Each subclass also reports the event type it
 * searches, and the joined one pulls index data out of an event.
 */
using System;
using System.Globalization;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using Gardalor.Analysis.TrackerNS;

/// <summary>
/// Abstract base for the two search procedures: a subclass supplies the creation script, the call
/// format and the event type, and the base runs them on a caller's command.
/// </summary>
public abstract class TrackSearchProcedure
{
    protected abstract string QueryTemplate { get; }
    /// <summary>
    /// Upper-case name of the installed procedure, the same name the call format uses.
    /// </summary>
    public abstract string ProcedureName { get; }
    /// <summary>
    /// One CREATE OR ALTER statement, so running it again over an existing database replaces the
    /// procedure body in place.
    /// </summary>
    protected abstract string CreateProcedureScript { get; }
    /// <summary>
    /// GUID of the event class whose elements this procedure searches; CreateDatabase installs each
    /// procedure next to the same GUID.
    /// </summary>
    public abstract Guid EventTypeId { get; }

    #region Methods


    /// <summary>
    /// True selects the variant that joins motion objects and returns their data; false selects the
    /// plain TRACKELEMENT search.
    /// </summary>
    public static TrackSearchProcedure Create(bool useIndexData)
    {
        if (useIndexData) return new IndexedTrackSearchProcedure();
        return new PlainTrackSearchProcedure();
    }

    /// <summary>
    /// Sends the whole script as a single command text. It must not go through the semicolon split
    /// in CreateDatabase, because the procedure body contains many semicolons of its own. The
    /// command's connection must already be open.
    /// </summary>
    public void ExecuteCreateProcedure(FbCommand cmd, Guid eventTypeId, ArchivePathBuilder pathBuilder)
    {
        cmd.CommandText = CreateProcedureScript;
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Runs the search through the procedure's call format: the numbers fill its places {0}..{15}
    /// in order, the source id goes in as @srcid. Each row is one track element whose move crosses
    /// the line (x1, y1)-(x2, y2) in the given direction (0: either) between t0 and tk, inside the
    /// given box and size limits; at most elemCount rows.
    /// </summary>
    public FbDataReader ExecuteSearch(FbCommand cmd, Guid sourceId, int x1, int y1, int x2, int y2, int direction,
        long t0, long tk, int elemCount, int xMin, int xMax, int yMin, int yMax, int wMin, int wMax, int hMin, int hMax)
    {
        // InvariantCulture writes negative numbers with a plain minus sign whatever the thread's
        // culture, so the SQL text parses. Example: x1=-5 becomes -5 in place {0}, and
        // elemCount=50 goes in {7}, right after @srcid.
        cmd.CommandText = string.Format(CultureInfo.InvariantCulture, QueryTemplate, x1, y1, x2, y2, direction, t0, tk,
            elemCount, xMin, xMax, yMin, yMax, wMin, wMax, hMin, hMax);
        // Clearing first means a command reused across searches carries only this call's @srcid,
        // with no copy left from the previous call.
        cmd.Parameters.Clear();
        // FbDbType.Guid sends the id as the 16 octets that SOURCEID, declared CHAR(16) OCTETS,
        // compares against SRCID.
        cmd.Parameters.Add("@srcid", FbDbType.Guid).Value = sourceId;
        // Rows stream as the procedure suspends each match, and the caller owns the reader and
        // must dispose it before reusing the connection.
        return cmd.ExecuteReader();
    }

    /// <summary>
    /// Creates the archive's track database at the connection string's path: the tables of
    /// TrackSchema.sql, then both search procedures.
    /// </summary>
    public static void CreateDatabase(string connectionString)
    {
        // The empty database file has to exist before the connection below can open it.
        FbConnection.CreateDatabase(connectionString);
        string schema;
        // The schema comes from a resource embedded in this assembly under the plain name
        // TrackSchema.sql.
        using (Stream stream = typeof(TrackSearchProcedure).Assembly.GetManifestResourceStream("TrackSchema.sql"))
        using (StreamReader reader = new StreamReader(stream))
            schema = reader.ReadToEnd();
        using (FbConnection connection = new FbConnection(connectionString))
        {
            connection.Open();
            using (FbCommand cmd = connection.CreateCommand())
            {
                // The split happens at every ';', so no schema statement may hold a semicolon
                // inside it. Pieces that are empty or only whitespace, such as the tail after the
                // last ';', are skipped.
                foreach (string statement in schema.Split(';'))
                {
                    if (statement.Trim().Length == 0) continue;
                    cmd.CommandText = statement;
                    cmd.ExecuteNonQuery();
                }
                // The procedures are installed after the tables because their bodies select from
                // TRACKELEMENT, TRACKMOLINK and MOTIONOBJECTS. Both run on the same open command.
                Create(false).ExecuteCreateProcedure(cmd, typeof(TrackElementEvent).GUID, null);
                Create(true).ExecuteCreateProcedure(cmd, typeof(TrackElementExEvent).GUID, null);
            }
        }
    }

    /// <summary>
    /// The base variant carries no index data; only the joined subclass overrides this.
    /// </summary>
    public virtual byte[] GetIndexFromEvent(TrackElementEvent trackElementEvent)
    {
        return null;
    }
    #endregion
}

internal class IndexedTrackSearchProcedure : TrackSearchProcedure
{
    private const string ProcedureNameText = "FINDTRACKSWITHINDEXDATA";
    private const string QueryTemplateText = @"select * from FINDTRACKSWITHINDEXDATA({0}, {1}, {2}, {3}, {4}, {5}, {6}, @srcid, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15});";
    /// <summary>
    /// Candidates are elements in [t0, tk] for the source, with w and h within their limits and the
    /// box x±w/2, y±h/2 inside the region; integer division applies, so x=100, w=41 gives edges 80
    /// and 120. Each move from (x, y) to (xnext, ynext) is then tested against the query line.
    /// Their bounding boxes must overlap strictly, then Ua=Ca/Z along the query line and Ub=Cb/Z
    /// along the move must both lie in [0, 1]. Z=0 counts only when the two are collinear.
    /// Direction above 0 drops crossings with Z&gt;0; direction below 0 drops those with Z&lt;0.
    /// </summary>
    private const string CreateProcedureText = @"
CREATE OR ALTER PROCEDURE FINDTRACKSWITHINDEXDATA (
    X1 Integer,
    Y1 Integer,
    X2 Integer,
    Y2 Integer,
    DIRECTION Integer,
    T0 Bigint,
    TK Bigint,
    SOURCEID Char(16) CHARACTER SET OCTETS,
    ELEMCOUNT Integer,
    X_MIN Integer,
    X_MAX Integer,
    Y_MIN Integer,
    Y_MAX Integer,
    W_MIN Integer,
    W_MAX Integer,
    H_MIN Integer,
    H_MAX Integer )
RETURNS (
    TIMESTMPRES Bigint,
    SRCIDRES Char(16) CHARACTER SET OCTETS,
    COMMENTRES Blob sub_type 1,
    ALARMRES Integer,
    TRACKIDRES Char(16) CHARACTER SET OCTETS,
    TIMERES Bigint,
    XRES Integer,
    YRES Integer,
    WRES Integer,
    HRES Integer,
    XNEXTRES Integer,
    YNEXTRES Integer,
    WNEXTRES Integer,
    HNEXTRES Integer,
    DATA Blob sub_type 0,
    FILEPOSRES Bigint,
    FILEIDRES Char(16) CHARACTER SET OCTETS )
AS
declare variable rq_minx int;
declare variable rq_maxx int;
declare variable rq_miny int;
declare variable rq_maxy int;

declare variable minx int;
declare variable maxx int;
declare variable miny int;
declare variable maxy int;

declare variable trackIDres_t CHAR(16) CHARACTER SET OCTETS;
declare variable firsttime_t bigint;
declare variable x_t int;
declare variable y_t int;
declare variable w_t int;
declare variable h_t int;
declare variable xnext_t int;
declare variable ynext_t int;
declare variable wnext_t int;
declare variable hnext_t int;

declare variable timestmp_t bigint;
declare variable srcId_t CHAR(16) CHARACTER SET OCTETS;
declare variable comment_t BLOB SUB_TYPE 1 SEGMENT SIZE 80 CHARACTER SET UTF8;
declare variable alarm_t INTEGER;
declare variable filePos_t bigint;
declare variable fileid_t CHAR(16) CHARACTER SET OCTETS;


declare variable timestmp_mo bigint;
declare variable srcId_mo CHAR(16) CHARACTER SET OCTETS;
declare variable comment_mo BLOB SUB_TYPE 1 SEGMENT SIZE 80 CHARACTER SET UTF8;
declare variable alarm_mo INTEGER;
declare variable filePos_mo bigint;
declare variable fileid_mo CHAR(16) CHARACTER SET OCTETS;

declare variable id_mo CHAR(16) CHARACTER SET OCTETS;
declare variable trackid_mo CHAR(16) CHARACTER SET OCTETS;
declare variable left_mo double precision;
declare variable top_mo double precision;
declare variable right_mo double precision;
declare variable bottom_mo double precision;

declare variable data_mo BLOB SUB_TYPE 0;


declare variable Z double precision;
declare variable Ca double precision;
declare variable Cb double precision;
declare variable Ua double precision;
declare variable Ub double precision;

declare variable flag int;
declare variable resCount int;

begin

resCount = 0;

if(x1 > x2) then
begin
rq_minx = x2;
rq_maxx = x1;
end
else
begin
rq_minx = x1;
rq_maxx = x2;
end

if(y1 > y2) then
begin
rq_miny = y2;
rq_maxy = y1;
end
else
begin
rq_miny = y1;
rq_maxy = y2;
end

for select distinct te.TIMESTMP, te.SRCID, te.COMMENT, te.ALARM,
         te.ID, te.FIRSTTIME, te.x, te.y, te.w, te.h, te.xnext, te.ynext, te.wnext, te.hnext, mo.DATA, te.FILEPOS, te.FILEID        
        FROM TRACKELEMENT te , TRACKMOLINK tmol, MOTIONOBJECTS mo
        where (te.TIMESTMP >= :t0) AND (te.TIMESTMP <= :tk) AND (te.SRCID = (:sourceID)) AND
            (te.w >= :w_min) AND (te.w <= :w_max) AND (te.h >= :h_min) AND (te.h <= :h_max) AND
            (te.x-te.w/2 >= :x_min) AND (te.y-te.h/2 >= :y_min) AND (te.x+te.w/2 <= :x_max) AND (te.y+te.h/2 <= :y_max)
            and te.ID=tmol.TRACKID and mo.ID=tmol.MOTIONOBJECTID and mo.TIMESTMP=te.TIMESTMP
        into
        :timestmp_t, :srcId_t, :comment_t, :alarm_t,
        :trackIDres_t, :firsttime_t, :x_t,:y_t,:w_t,:h_t, :xnext_t, :ynext_t, :wnext_t, :hnext_t,
        :data_mo, :filePos_t, :fileid_t       

    do
    begin

    if(x_t > xnext_t) then
    begin
    minx = xnext_t;
    maxx = x_t;
    end
    else
    begin
    minx = x_t;
    maxx = xnext_t;
    end
    
    if(y_t > ynext_t) then
    begin
    miny = ynext_t;
    maxy = y_t;
    end
    else
    begin
    miny = y_t;
    maxy = ynext_t;
    end
        flag = 0;
    
        if (minx < rq_maxx AND maxx > rq_minx AND miny < rq_maxy AND maxy > rq_miny)  THEN
        begin
            Z = (ynext_t - y_t)*(x2 - x1) - (xnext_t - x_t)*(y2 - y1);
            Ca = (xnext_t - x_t)*(y1 - y_t) - (ynext_t - y_t)*(x1 - x_t);
            Cb = (x2 - x1)*(y1 - y_t) - (y2 - y1)*(x1 - x_t);

            if( Z = 0 ) THEN
            begin
                if(Ca = 0 AND Cb = 0) THEN
                begin
                    flag = 1;
                end
            end
            else
            begin
                Ua = Ca/Z;
                Ub = Cb/Z;

                if( (0 <= Ua) AND (Ua <= 1) AND (0 <= Ub) AND (Ub <= 1) ) THEN
                begin
                    flag = 1;
                end
            end
        end

        if(flag = 1) THEN
        begin
            if(direction > 0 AND Z > 0) THEN
            begin
                flag = 0;
            end
            else if(direction < 0 AND Z < 0) THEN
            begin
                flag = 0;
            end
        end

        if(flag = 1) THEN
        begin
            timestmpRes =  timestmp_t;
            srcIdRes = srcId_t;
            commentRes = comment_t;
            alarmRes = alarm_t;
            filePosRes = filePos_t;
            fileidRes = fileid_t;
            
            trackIDres = trackIDres_t;
            timeRes = firsttime_t;
            xres = x_t;
            yres = y_t;
            wres = w_t;
            hres = h_t;
            xNextRes = xnext_t;
            yNextRes = ynext_t;
            wNextRes = wnext_t;
            hNextRes = hnext_t;
                       
            data = data_mo;
            
            resCount = resCount + 1;
            
            suspend;
        end

        if(resCount = (:elemcount))   then
        begin
        exit;
        end
    end
end;";

    protected override string QueryTemplate
    {
        get { return QueryTemplateText; }
    }

    public override string ProcedureName
    {
        get { return ProcedureNameText; }
    }

    protected override string CreateProcedureScript
    {
        get { return CreateProcedureText; }
    }

    /// <summary>
    /// Elements of TrackElementExEvent are the ones carrying index data, which matches the cast in
    /// GetIndexFromEvent.
    /// </summary>
    public override Guid EventTypeId
    {
        get { return typeof(TrackElementExEvent).GUID; }
    }

    /// <summary>
    /// The cast throws InvalidCastException for any other event, so callers must pass only events
    /// of the type EventTypeId names.
    /// </summary>
    public override byte[] GetIndexFromEvent(TrackElementEvent trackElementEvent)
    {
        return ((TrackElementExEvent)trackElementEvent).IndexData;
    }
}

/// <summary>
/// Plain variant: it searches TRACKELEMENT without motion object data, and it keeps the base
/// GetIndexFromEvent, which returns null.
/// </summary>
internal class PlainTrackSearchProcedure : TrackSearchProcedure
{
    /// <summary>
    /// This is the same search over TRACKELEMENT alone, without the join or a DATA column. Worked
    /// case: query line (0,0)-(10,0), move (5,-5) to (5,5). The boxes overlap, Z=(5+5)*10-0=100,
    /// Ca=0-10*(0-5)=50 and Cb=10*(0+5)-0=50, so Ua=Ub=0.5 and the move crosses. Because Z&gt;0,
    /// direction 1 drops it and direction -1 or 0 keeps it. A move that ends exactly on a
    /// horizontal query line fails the strict box test. The count check runs after every candidate
    /// and exits once elemcount matches have been returned.
    /// </summary>
    private const string CreateProcedureText = @"

create or alter  procedure FindTracks (x1 int, y1 int, x2 int, y2 int, direction int, t0 bigint,  tk bigint,
    sourceID CHAR(16) CHARACTER SET OCTETS, elemcount int,
    x_min int, x_max int, y_min int, y_max int,
    w_min int, w_max int, h_min int, h_max int)
returns
    (timestmpRes bigint, srcIdRes CHAR(16) CHARACTER SET OCTETS,
      commentRes BLOB SUB_TYPE 1 SEGMENT SIZE 80 CHARACTER SET UTF8,
         alarmRes int,
    trackIDres CHAR(16) CHARACTER SET OCTETS, timeRes bigint,
        xres int, yres int, wres int, hres int,
        xNextRes int, yNextRes int, wNextRes int, hNextRes int,
        filePosRes bigint, fileidRes CHAR(16) CHARACTER SET OCTETS)
as

declare variable rq_minx int;
declare variable rq_maxx int;
declare variable rq_miny int;
declare variable rq_maxy int;

declare variable minx int;
declare variable maxx int;
declare variable miny int;
declare variable maxy int;

declare variable trackIDres_t CHAR(16) CHARACTER SET OCTETS;
declare variable firsttime_t bigint;
declare variable x_t int;
declare variable y_t int;
declare variable w_t int;
declare variable h_t int;
declare variable xnext_t int;
declare variable ynext_t int;
declare variable wnext_t int;
declare variable hnext_t int;

declare variable timestmp_t bigint;
declare variable srcId_t CHAR(16) CHARACTER SET OCTETS;
declare variable comment_t BLOB SUB_TYPE 1 SEGMENT SIZE 80 CHARACTER SET UTF8;
declare variable alarm_t INTEGER;
declare variable filePos_t bigint;
declare variable fileid_t CHAR(16) CHARACTER SET OCTETS;


declare variable Z double precision;
declare variable Ca double precision;
declare variable Cb double precision;
declare variable Ua double precision;
declare variable Ub double precision;

declare variable flag int;
declare variable resCount int;

begin
xres = -1; yres = -1; wres = -1; hres = -1;
resCount = 0;

if(x1 > x2) then
begin
rq_minx = x2;
rq_maxx = x1;
end
else
begin
rq_minx = x1;
rq_maxx = x2;
end

if(y1 > y2) then
begin
rq_miny = y2;
rq_maxy = y1;
end
else
begin
rq_miny = y1;
rq_maxy = y2;
end

for select TIMESTMP, SRCID, COMMENT, ALARM,
         ID, FIRSTTIME, x, y, w, h, xnext, ynext, wnext, hnext, FILEPOS, FILEID
        from trackelement
        where (TIMESTMP >= :t0) AND (TIMESTMP <= :tk) AND (SRCID = (:sourceID)) AND
            (w >= :w_min) AND (w <= :w_max) AND (h >= :h_min) AND (h <= :h_max) AND
            (x-w/2 >= :x_min) AND (y-h/2 >= :y_min) AND (x+w/2 <= :x_max) AND (y+h/2 <= :y_max)
        into
        :timestmp_t, :srcId_t, :comment_t, :alarm_t,
        :trackIDres_t, :firsttime_t, :x_t,:y_t,:w_t,:h_t, :xnext_t, :ynext_t, :wnext_t, :hnext_t, :filePos_t, :fileid_t

    do
    begin

    if(x_t > xnext_t) then
    begin
    minx = xnext_t;
    maxx = x_t;
    end
    else
    begin
    minx = x_t;
    maxx = xnext_t;
    end
    
    if(y_t > ynext_t) then
    begin
    miny = ynext_t;
    maxy = y_t;
    end
    else
    begin
    miny = y_t;
    maxy = ynext_t;
    end
        flag = 0;
    
        if (minx < rq_maxx AND maxx > rq_minx AND miny < rq_maxy AND maxy > rq_miny)  THEN
        begin
            Z = (ynext_t - y_t)*(x2 - x1) - (xnext_t - x_t)*(y2 - y1);
            Ca = (xnext_t - x_t)*(y1 - y_t) - (ynext_t - y_t)*(x1 - x_t);
            Cb = (x2 - x1)*(y1 - y_t) - (y2 - y1)*(x1 - x_t);

            if( Z = 0 ) THEN
            begin
                if(Ca = 0 AND Cb = 0) THEN
                begin
                    flag = 1;
                end
            end
            else
            begin
                Ua = Ca/Z;
                Ub = Cb/Z;

                if( (0 <= Ua) AND (Ua <= 1) AND (0 <= Ub) AND (Ub <= 1) ) THEN
                begin
                    flag = 1;
                end
            end
        end

        if(flag = 1) THEN
        begin
            if(direction > 0 AND Z > 0) THEN
            begin
                flag = 0;
            end
            else if(direction < 0 AND Z < 0) THEN
            begin
                flag = 0;
            end
        end

        if(flag = 1) THEN
        begin
            timestmpRes =  timestmp_t;
            srcIdRes = srcId_t;
            commentRes = comment_t;
            alarmRes = alarm_t;
            filePosRes = filePos_t;
            fileidRes = fileid_t;
            trackIDres = trackIDres_t;
            timeRes = firsttime_t;
            xres = x_t;
            yres = y_t;
            wres = w_t;
            hres = h_t;
            xNextRes = xnext_t;
            yNextRes = ynext_t;
            wNextRes = wnext_t;
            hNextRes = hnext_t;
            resCount = resCount + 1;
            suspend;
        end

        if(resCount = (:elemcount))   then
        begin
        exit;
        end
    end
end;";
    /// <summary>
    /// The script declares FindTracks unquoted, and Firebird stores unquoted names in upper case,
    /// so FINDTRACKS names the same procedure.
    /// </summary>
    private const string ProcedureNameText = "FINDTRACKS";
    private const string QueryTemplateText = @"select * from FINDTRACKS({0}, {1}, {2}, {3}, {4}, {5}, {6}, @srcid, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15});";
    protected override string QueryTemplate
    {
        get { return QueryTemplateText; }
    }

    public override string ProcedureName
    {
        get { return ProcedureNameText; }
    }

    protected override string CreateProcedureScript
    {
        get { return CreateProcedureText; }
    }

    public override Guid EventTypeId
    {
        // Plain track element events, which carry no index data.
        get { return typeof(TrackElementEvent).GUID; }
    }
}
