/*
 * Carries the deserialized fragment list to a fragments handler.
 */
using System;

namespace SolveTro
{
    public class GotArchiveFragmentsEventArgs :  EventArgs
    {
        public FragmentsList Fragments;
    }
}
