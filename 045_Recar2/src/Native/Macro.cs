/*
 * Unpacks and packs Win32 message values. LOWORD and HIWORD split an IntPtr into 16-bit words, and
 * every other member builds on them: the coordinate readers sign-extend a word, the pointer id is
 * the plain low word, and each pointer-flag test checks the high word of a wParam. RGB goes the
 * other way and packs three colour bytes into one value. All members are static and keep no state,
 * so they can be called in any order.
 */
namespace Native
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Because the methods are aggressively inlined, they are cheap to call on each incoming
    /// message.
    /// </summary>
    internal static class Macro
    {
        /// <summary>
        /// https://docs.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-loword
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int LOWORD(IntPtr lp)
            => (int)(lp.ToInt64() & 0xffff);

        /// <summary>
        /// https://docs.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-hiword
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int HIWORD(IntPtr lp)
            => (int)((lp.ToInt64() >> 16) & 0xffff);

        /// <summary>
        /// The low word is taken signed, so the result is -32768..32767; a screen coordinate of -1
        /// comes back as -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GET_X_LPARAM(IntPtr lp)
            => unchecked((short)LOWORD(lp));

        /// <summary>
        /// Same signed range as the x coordinate; a y of -2 comes back as -2.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GET_Y_LPARAM(IntPtr lp)
            => unchecked((short)HIWORD(lp));

        /// <summary>
        /// Masks the high word with the flag and compares the result to the flag, so every bit of
        /// the flag must be set. For a high word of 0x0006 and a flag of 0x0002 the result is true.
        /// For a combined flag of 0x0003 the result is false, since bit 0 is clear. A flag with
        /// bits above 0xffff can never match, because HIWORD keeps only 16 bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_FLAG_SET_WPARAM(IntPtr wParam, POINTER_MESSAGE_FLAG flag)
            => (HIWORD(wParam) & (int)flag) == (int)flag;

        /// <summary>
        /// Unlike the coordinate readers, the id is left unsigned, so it ranges from 0 to 65535. A
        /// wParam of 0x00050003 gives the id 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GET_POINTERID_WPARAM(IntPtr wParam)
            => LOWORD(wParam);

        /// <summary>
        /// This and the wrappers below each test a single flag through IS_POINTER_FLAG_SET_WPARAM.
        /// They read only the high word, so the pointer id in the low word never affects the
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_NEW_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.NEW);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_INRANGE_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.INRANGE);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_INCONTACT_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.INCONTACT);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_FIRSTBUTTON_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.FIRSTBUTTON);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_SECONDBUTTON_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.SECONDBUTTON);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_THIRDBUTTON_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.THIRDBUTTON);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_FOURTHBUTTON_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.FOURTHBUTTON);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_FIFTHBUTTON_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.FIFTHBUTTON);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_PRIMARY_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.PRIMARY);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HAS_POINTER_CONFIDENCE_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.CONFIDENCE);

        /// <summary>
        /// Uses the same high-word test as the other wrappers and is independent of them; a wParam
        /// can report several flags at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IS_POINTER_CANCELED_WPARAM(IntPtr wParam)
            => IS_POINTER_FLAG_SET_WPARAM(wParam, POINTER_MESSAGE_FLAG.CANCELED);

        /// <summary>
        /// Red goes into bits 0 to 7, green into bits 8 to 15 and blue into bits 16 to 23, and the
        /// top byte is always zero. RGB(0x12, 0x34, 0x56) gives 0x00563412.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static uint RGB(byte byRed, byte byGreen, byte byBlue)
            => (uint)byRed | (uint)((uint)byGreen << 8) | (uint)((uint)byBlue << 16);
    }
}
