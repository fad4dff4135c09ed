/// <summary>
/// Gets and sets a single archive block; the Try form reports whether a block is present.
/// </summary>
internal interface IIntervalStore
    {
        bool TryGetInterval(out IFrameInterval p0); // Метод получения архивного блока
        void SetInterval(IFrameInterval p0); // Метод установки архивного блока
    }
