using System;

namespace Recar2
{
    /// <summary>
    /// Passed to TrialDelegate. A false return from the delegate denies further work, even in the
    /// Activated state.
    /// </summary>
    public enum TrialState
    {
        /// <summary>
        /// Триальный режим не активирован.
        /// </summary>
        NonActivate,

        /// <summary>
        /// Триальный режим активирован.
        /// </summary>
        Activated,

        /// <summary>
        /// Истечение триального периода.
        /// </summary>
        Expired
    }

    /// <summary>
    /// Определяет метод, предназначеный для вызова из ядра.
    /// </summary>
    /// <remarks>Возвращаемое значение определяет разрешение на продолжение работы.</remarks>
    /// <param name="state">Состояние триального режима.</param>
    /// <param name="left">Оставшееся время для работы в триальном режиме.</param>
    public delegate bool TrialDelegate(TrialState state, TimeSpan left);
}
