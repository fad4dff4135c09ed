using FirebirdSql.Data.FirebirdClient;

/// <summary>
/// Where the face database (Firebird) is: the database file, and the server that opens it (this
/// machine unless a dedicated face server is set).
/// </summary>
internal class FaceDatabaseConfig
{
    public string DatabasePath;
    public string IP = "localhost";
    public int port = 3050;
    public string user = "SYSDBA";
    public string password = "masterkey";
    public bool IsLocalhost = true;

    public FaceDatabaseConfig(string databasePath)
    {
        DatabasePath = databasePath;
    }

    public string ConnectionString => new FbConnectionStringBuilder
    {
        DataSource = IP,
        Port = port,
        Database = DatabasePath,
        UserID = user,
        Password = password,
        Charset = "UTF8",
        Dialect = 3,
        Pooling = false,
    }.ToString();
}
