/*
 * Fixed list of video frame sizes, each member's Description attribute giving its width by height
 * as text; the member's number, not its size, is what a stored value keeps, and the type is marked
 * obsolete.
 */
namespace Gardalor.Config
{
    /// <summary>
    /// Because the enum is Serializable, stored values are the numbers, so renumbering or reusing a
    /// number changes what existing saved data means.
    /// </summary>
    [System.Serializable]
    [System.ObsoleteAttribute("VideoResolutions is deprecated in 07.07.2014")]
    public enum VideoResolutions
    {
        /// <summary>
        /// Numbering starts at 1 and no member has 0, so default(VideoResolutions) is 0 and matches
        /// no named size.
        /// </summary>
        [System.ComponentModel.Description("160x120")]
        Res160x120 = 1,
        [System.ComponentModel.Description("176x120")]
        Res176x120 = 2,
        [System.ComponentModel.Description("176x144")]
        Res176x144 = 3,
        [System.ComponentModel.Description("192x144")]
        Res192x144 = 4,
        [System.ComponentModel.Description("240x180")]
        Res240x180 = 5,
        /// <summary>
        /// Res320x240 is 4:3 (320 / 240 = 4 / 3), the same shape as 640x480 and 1024x768 further
        /// down.
        /// </summary>
        [System.ComponentModel.Description("320x240")]
        Res320x240 = 6,
        [System.ComponentModel.Description("352x240")]
        Res352x240 = 7,
        [System.ComponentModel.Description("352x288")]
        Res352x288 = 8,
        [System.ComponentModel.Description("384x288")]
        Res384x288 = 9,
        [System.ComponentModel.Description("480x360")]
        Res480x360 = 10,
        [System.ComponentModel.Description("704x240")]
        Res704x240 = 11,
        [System.ComponentModel.Description("704x288")]
        Res704x288 = 12,
        [System.ComponentModel.Description("640x360")]
        Res640x360 = 13,
        [System.ComponentModel.Description("640x480")]
        Res640x480 = 14,
        [System.ComponentModel.Description("704x480")]
        Res704x480 = 15,
        [System.ComponentModel.Description("704x576")]
        Res704x576 = 16,
        [System.ComponentModel.Description("768x576")]
        Res768x576 = 17,
        /// <summary>
        /// Res1280x720 is 16:9 (1280 / 720 = 16 / 9), as are 640x360, 1920x1080 and 2560x1440.
        /// </summary>
        [System.ComponentModel.Description("1280x720")]
        Res1280x720 = 18,
        [System.ComponentModel.Description("1280x960")]
        Res1280x960 = 19,
        [System.ComponentModel.Description("1280x1024")]
        Res1280x1024 = 20,
        [System.ComponentModel.Description("1600x1200")]
        Res1600x1200 = 21,
        [System.ComponentModel.Description("1920x1080")]
        Res1920x1080 = 22,
        [System.ComponentModel.Description("1920x1200")]
        Res1920x1200 = 23,
        [System.ComponentModel.Description("2048x1536")]
        Res2048x1536 = 24,
        /// <summary>
        /// Numeric order does not track size, so comparing members says nothing about which frame
        /// is bigger: Res160x90 = 25 is above Res2048x1536 = 24 in number yet has 14400 pixels
        /// against 3145728.
        /// </summary>
        [System.ComponentModel.Description("160х90")]
        Res160x90 = 25,
        [System.ComponentModel.Description("320х180")]
        Res320x180 = 26,
        [System.ComponentModel.Description("480х270")]
        Res480x270 = 27,
        [System.ComponentModel.Description("800x450")]
        Res800x450 = 28,
        [System.ComponentModel.Description("854x480")]
        Res854x480 = 29,
        /// <summary>
        /// Res1366x768 is close to but not exactly 16:9: 1366 / 768 is about 1.7786 against 16 / 9,
        /// about 1.7778.
        /// </summary>
        [System.ComponentModel.Description("1366x768")]
        Res1366x768 = 30,
        [System.ComponentModel.Description("480x320")]
        Res480x320 = 31,
        [System.ComponentModel.Description("512x342")]
        Res512x342 = 32,
        [System.ComponentModel.Description("128x96")]
        Res128x96 = 33,
        [System.ComponentModel.Description("512x384")]
        Res512x384 = 34,
        [System.ComponentModel.Description("800x600")]
        Res800x600 = 35,
        [System.ComponentModel.Description("1024x768")]
        Res1024x768 = 36,
        [System.ComponentModel.Description("1152x864")]
        Res1152x864 = 37,
        [System.ComponentModel.Description("1400x1050")]
        Res1400x1050 = 38,
        /// <summary>
        /// Res2592x1944 is 4:3 (2592 / 648 = 4, 1944 / 648 = 3).
        /// </summary>
        [System.ComponentModel.Description("2592x1944")]
        Res2592x1944 = 39,
        [System.ComponentModel.Description("3648x2752")]
        Res3648x2752 = 40,
        [System.ComponentModel.Description("320x256")]
        Res320x256 = 41,
        [System.ComponentModel.Description("640x512")]
        Res640x512 = 42,
        /// <summary>
        /// Res2560x2048 shares 5:4 with Res1280x1024 (2560 / 512 = 5, 2048 / 512 = 4).
        /// </summary>
        [System.ComponentModel.Description("2560x2048")]
        Res2560x2048 = 43,
        [System.ComponentModel.Description("704x570")]
        Res704x570 = 44,
        [System.ComponentModel.Description("2048x1152")]
        Res2048x1152 = 45,
        [System.ComponentModel.Description("2560x1440")]
        Res2560x1440 = 46,
        [System.ComponentModel.Description("320x200")]
        Res320x200 = 47,
        [System.ComponentModel.Description("400x240")]
        Res400x240 = 48,
        [System.ComponentModel.Description("640x400")]
        Res640x400 = 49,
        [System.ComponentModel.Description("800x480")]
        Res800x480 = 50,
        /// <summary>
        /// Res1280x800, 1440x900, 1680x1050 and 2560x1600 are all 16:10 (for example 1280 / 80 =
        /// 16, 800 / 80 = 10).
        /// </summary>
        [System.ComponentModel.Description("1280x800")]
        Res1280x800 = 51,
        [System.ComponentModel.Description("1440x900")]
        Res1440x900 = 52,
        [System.ComponentModel.Description("1680x1050")]
        Res1680x1050 = 53,
        [System.ComponentModel.Description("2560x1600")]
        Res2560x1600 = 54,
        [System.ComponentModel.Description("1600x1024")]
        Res1600x1024 = 55,
        [System.ComponentModel.Description("1152x900")]
        Res1152x900 = 56,
        [System.ComponentModel.Description("1120x832")]
        Res1120x832 = 57,
        [System.ComponentModel.Description("720x576")]
        Res720x576 = 58,
        [System.ComponentModel.Description("720x480")]
        Res720x480 = 59,
        [System.ComponentModel.Description("160x112")]
        Res160x112 = 60,
        [System.ComponentModel.Description("160x144")]
        Res160x144 = 61,
        [System.ComponentModel.Description("800x592")]
        Res800x592 = 62,
        [System.ComponentModel.Description("1408x1152")]
        Res1408x1152 = 63,
        [System.ComponentModel.Description("704x528")]
        Res704x528 = 64,
        [System.ComponentModel.Description("640x368")]
        Res640x368 = 65,
        [System.ComponentModel.Description("768x288")]
        Res768x288 = 66,
        /// <summary>
        /// Res3648x2652 differs from Res3648x2752 = 40 by 100 rows only, yet each has its own
        /// number.
        /// </summary>
        [System.ComponentModel.Description("3648x2652")]
        Res3648x2652 = 67,
        [System.ComponentModel.Description("160x96")]
        Res160x96 = 68,
        /// <summary>
        /// Res320x176 = 69 is the highest number in use.
        /// </summary>
        [System.ComponentModel.Description("320x176")]
        Res320x176 = 69,
    }
}
