/*
 * Builds and describes two Firebird stored procedures that search archived track elements for
 * movement segments crossing a query line. One reads plain track rows, and the other also joins
 * motion-object data. GetSearchMethod picks the variant from a flag. The returned object supplies
 * the creation script, which Search runs on an FbCommand, along with the procedure name, the event
 * type it handles and, for the indexed variant, the index bytes taken from an event. Both
 * procedures take the same seventeen inputs in the same order and share the same geometry and
 * result-limit logic. They differ in the tables they read and in the extra DATA output.
 */
using System;
using System.Collections.Concurrent;

using Gardalor.Analysis.TrackerNS;
using FirebirdSql.Data.FirebirdClient;

using System.Linq;

/// <summary>
/// Base for the two search variants. Each subclass pairs a CREATE OR ALTER script with its call
/// template, the procedure name and the event type it serves.
/// </summary>
public abstract class SearchMethod
{
	/// <summary>
	/// Factory: true yields the variant that joins motion-object data and returns DATA, and false
	/// yields the variant that reads only TRACKELEMENT.
	/// </summary>
	public static SearchMethod GetSearchMethod(bool useIndexedVersion)
	{
		// The cast to SearchMethod gives both branches of the conditional a common type, so the
		// two subclasses can be chosen in one expression.
		var method = useIndexedVersion ? (SearchMethod)new IndexedTrackProcedure() : new PlainTrackProcedure();

		return method;
	}

	// создание хранимой процедуры в базе
	public void Search(
		FbCommand command,
		Guid destSourceId,
		QueryContext query
		)
	{
		// The command text is the full CREATE OR ALTER script, so running it installs the
		// procedure or replaces an existing one with the same name. Running it again is therefore
		// harmless for the schema.
		command.CommandText = this.SQLDatabaseProcedureCode;
		// The script returns no rows, so ExecuteNonQuery is used. Any Firebird error in the script
		// surfaces here as an exception from the provider.
		command.ExecuteNonQuery();
	}

	// предварительная обработка события в зависимости от формата вызова хранимой процедуры
	public virtual byte[] GetIndexFromEvent(TrackElementEvent trackElementEvent)
	{
		// By default an event yields no index bytes.
		return null;
	}

	// текст вызова хранимой процедуры
	protected abstract string SQLProcedureString { get; }
	// код создания хранимой процедуры
	protected abstract string SQLDatabaseProcedureCode { get; }
	// имя процедуры, используемой для данного метода поиска
	public abstract string ProcedureName { get; }
	// идентификатор события, хранимого в архиве, для обработки данным методом
	public abstract Guid EventTypeId { get; }
}

/// <summary>
/// Variant whose procedure returns, with each matching track element, the DATA blob of the motion
/// object recorded at the same timestamp.
/// </summary>
internal class IndexedTrackProcedure : SearchMethod
{
	// обработка события до вызова хранимой процедуры
	public override byte[] GetIndexFromEvent(TrackElementEvent trackElementEvent)
	{
		// The direct cast means an event that is not a TrackElementExEvent throws
		// InvalidCastException instead of returning null.
		return ((TrackElementExEvent)trackElementEvent).IndexData;
	}

	private const string sqlCallProcedure =
			"select * from FINDTRACKSWITHINDEXDATA({0}, {1}, {2}, {3}, {4}, {5}, {6}, @srcid, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15});";
	// вызов хранимой процедуры
	protected override string SQLProcedureString
	{
		get
		{
			return sqlCallProcedure;
		}
	}

	/// <summary>
	/// Selects each element in the time range and source whose size lies within the bounds and
	/// whose box, centred on x,y, fits inside the x/y limits. It joins through TRACKMOLINK to the
	/// motion object with the same timestamp, and distinct drops duplicate rows. The segment from
	/// (x,y) to (xnext,ynext) is then tested against the query line. For example, the query
	/// (0,0)-(10,0) and the segment (5,-5)-&gt;(5,5) give Z=100 and Ca=Cb=50, so Ua=Ub=0.5 and the
	/// row matches. Because Z&gt;0, direction&gt;0 drops it, while direction&lt;0 or 0 keeps it.
	/// </summary>
	private const string sqlDatabaseProcedureCode =
@"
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

	// код создания хранимой процедуры

	protected override string SQLDatabaseProcedureCode
	{
		// Returns the indexed creation script that Search executes.
		get
		{
			// The script differs from the plain one in its join and in the extra DATA output.
			return sqlDatabaseProcedureCode;
		}
	}

	// используется для поиска вызова заранее подготовленной процедуры в базе

	private const string cp_ProcedureNameIndexed = "FINDTRACKSWITHINDEXDATA";

	// имя процедуры для данного метода поиска
	public override string ProcedureName
	{
		// Must match the name in the CREATE statement, because this name is used to look the
		// procedure up in the database.
		get
		{
			// The name is given in upper case because Firebird stores unquoted identifiers that
			// way.
			return cp_ProcedureNameIndexed;
		}
	}

	// идентификатор обрабатываемого события
	public override Guid EventTypeId
	{
		// Ties this method to the extended event type.
		get
		{
			// Type.GUID of the event class, so the value changes only if that type's GUID does.
			return typeof(TrackElementExEvent).GUID;
		}
	}
}

/// <summary>
/// Variant over TRACKELEMENT alone. Its procedure presets xres, yres, wres and hres to -1 and has
/// no DATA output. Both scripts first order the query line's endpoints into a box. A segment is
/// tested only if its own box overlaps that box under strict comparisons. Z=0 counts as a hit only
/// when Ca and Cb are also 0, which means collinear, and otherwise the segment matches when Ua and
/// Ub both lie in [0,1]. After each row the scan exits once the hit count equals elemcount, so a
/// negative elemcount never stops it early.
/// </summary>
internal class PlainTrackProcedure : SearchMethod
{
	// код создания хранимой процедуры
	private const string sqlProcedureCode =
	@"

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

	// вызов хранимой процедуры
	private const string sqlCallProcedure =
			"select * from FINDTRACKS({0}, {1}, {2}, {3}, {4}, {5}, {6}, @srcid, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15});";

	// текст вызова хранимой процедуры
	protected override string SQLProcedureString
	{
		// Returns the call template for FINDTRACKS.
		get
		{
			// Its placeholder order is the same as in the indexed variant's template.
			return sqlCallProcedure;
		}
	}

	// код создания хранимой процедуры

	protected override string SQLDatabaseProcedureCode
	{
		// Returns the plain creation script that Search executes.
		get
		{
			// Written as FindTracks, the procedure is stored by Firebird as FINDTRACKS.
			return sqlProcedureCode;
		}
	}

	// используется для поиска вызова заранее подготовленной процедуры в базе

	private const string cp_ProcedureNameOld = "FINDTRACKS";

	// имя процедуры для данного метода поиска
	public override string ProcedureName
	{
		// Must stay in step with the procedure name in sqlProcedureCode.
		get
		{
			// The upper-case form matches the name Firebird stores for the unquoted FindTracks.
			return cp_ProcedureNameOld;
		}
	}

	// идентификатор обрабатываемого события
	public override Guid EventTypeId
	{
		// Ties this method to the basic track element event.
		get
		{
			// Type.GUID of TrackElementEvent. This is distinct from the extended type's GUID, so
			// each event type maps to one variant.
			return typeof(TrackElementEvent).GUID;
		}
	}
}
