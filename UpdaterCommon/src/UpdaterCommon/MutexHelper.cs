using System;
using System.Threading;

namespace UpdaterCommon
{
    /// <summary>
    /// The mutex that keeps two updates of the same name from running at once; it is held until the process ends.
    /// </summary>
    public static class MutexHelper
    {
        private static Mutex _mutex;

        /// <summary>
        /// Takes the mutex of the given name, or throws when another updater holds it. An empty name (nvr mode)
        /// takes an unnamed mutex, so such runs exclude nothing.
        /// </summary>
        public static void CheckMutex(string mutexName)
        {
            if (string.IsNullOrEmpty(mutexName))
            {
                _mutex = new Mutex(true);
                return;
            }
            bool createdNew;
            _mutex = new Mutex(true, mutexName, out createdNew);
            if (!createdNew)
            {
                throw new InvalidOperationException(string.Format("Обновление '{0}' уже запущено.", mutexName));
            }
        }

        /// <summary>The mutex taken by CheckMutex, owned by the thread that took it.</summary>
        public static Mutex GetMutex()
        {
            return _mutex;
        }
    }
}
