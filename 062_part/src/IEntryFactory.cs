/*
 * Factory contract that creates an image cropper from a name and an index.
 */
using Gardalor;

public interface IEntryFactory
{
    IImageCropper CreateEntry(string name, int index);
}
