/// <summary>
/// Single-method sink that receives a FrameBatch through Observe.
/// </summary>
internal interface IFrameObserver
{
    void Observe( FrameBatch batch );
}
