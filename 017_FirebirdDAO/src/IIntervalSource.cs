/// <summary>
/// Call TryGetInterval, search it, then report the result with SetFrameFind.
/// </summary>
internal interface IIntervalSource
{
    //
    // Summary:
    //     Запрос следующего диапазона для поиска.
    bool TryGetInterval( out ITimeInterval frameRange );

    //
    // Summary:
    //     Результат поиска текущего диапазона.
    void SetFrameFind( ITimeInterval frameFind );
}
