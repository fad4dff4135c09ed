/*
 * Opens a Stream and returns it to the caller.
 */
using System.IO;

public interface IStreamProvider
{
    Stream OpenStream();
}
