/// <summary>
/// Disposable scope whose release time can be set, including to null.
/// </summary>
interface IDeletionScope : System.IDisposable{
    void SetReleaseTime (System.Nullable<System.DateTime> time);
}
