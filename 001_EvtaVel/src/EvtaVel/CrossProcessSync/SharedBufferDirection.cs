/*
 * Selects whether a shared buffer is opened for reading or writing.
 */
namespace EvtaVel.CrossProcessSync
{
    public enum SharedBufferDirection
    {
        Reading,
        Writing
    }
}
