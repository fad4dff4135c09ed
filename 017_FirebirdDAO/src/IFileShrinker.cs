/// <summary>
/// Disposable shrinker that reads blocks, reports completion and shrinks a file, passing out the
/// bytes shrunk.
/// </summary>
interface IFileShrinker : System.IDisposable
{
    BlockReadResult ReadBlock(BlockRequest decoder);
    bool IsComplete();
    void ShrinkFile(out long shrinkedBytes);
}
