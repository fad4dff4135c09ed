/// <summary>
/// Exposes a single parameterless Commit operation for the types that implement it.
/// </summary>
interface ICommittable{
    void Commit ();
}
