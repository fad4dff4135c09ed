/*
 * Holds one activity period of a zone; an End of DateTime.MaxValue marks it as still open.
 */
using System;

class ActivityInterval
{
    public DateTime Start;
    public DateTime End;

    public bool IsHandled = false;

}
