/*
 * Carries the id of the user whose stored and supplied passwords differed.
 */
using System;

namespace TalroRel
{
    internal class PasswordMismatchEventArgs : EventArgs
    {
        public PasswordMismatchEventArgs(Guid userId)
        {
            UserId = userId;
        }

        public Guid UserId { get; }
    }
}
