/*
 * Audio formats a sound frame can report; Unknown is zero and the default.
 */
namespace SolveTro
{
    public enum AudioCodec
    {
        Unknown = 0,
        G711U = 1,
        G711A = 2,
        Pcm = 3,
        Aac = 4,
    }
}
