namespace Native
{
    using System;

    /// <summary>
    /// The pointer state flags of a Windows pointer message (the high word of its wParam), as winuser.h defines them.
    /// </summary>
    [Flags]
    internal enum POINTER_MESSAGE_FLAG
    {
        NEW = 0x00000001,
        INRANGE = 0x00000002,
        INCONTACT = 0x00000004,
        FIRSTBUTTON = 0x00000010,
        SECONDBUTTON = 0x00000020,
        THIRDBUTTON = 0x00000040,
        FOURTHBUTTON = 0x00000080,
        FIFTHBUTTON = 0x00000100,
        PRIMARY = 0x00002000,
        CONFIDENCE = 0x00004000,
        CANCELED = 0x00008000,
    }
}
