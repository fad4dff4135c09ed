/*
 * Lists four server states, valued 0 to 3 in declared order.
 */
using ITS.CommonSDK;
using ITS.Localization;

namespace SolraRix
{
    enum UiServerStatus
    {
        /// <summary>
        /// Zero, so default(UiServerStatus) is RunningAndCorrect.
        /// </summary>
        RunningAndCorrect = 0,
        Corrupted,
        RunningAndHasIssues,
        Undefined
    }
}
