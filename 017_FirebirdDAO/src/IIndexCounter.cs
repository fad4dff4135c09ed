/// <summary>
/// Reports an index count and checks whether an index is valid through two separate methods.
/// </summary>
interface IIndexCounter{
    int GetCount ();
    bool IsValidIndex (int index);
    bool IsIndexValid (int index);
}
