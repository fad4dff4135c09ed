using System;

namespace Gardalor
{
    /// <summary>
    /// An error of the archive's database layer (starting the backup manager, opening the archive
    /// database).
    /// </summary>
    [Serializable]
    public class DatabaseException : Exception
    {
        public DatabaseException(string message, Exception inner) : base(message, inner) { }
    }
}
