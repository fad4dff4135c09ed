/*
 * Polls an injected dongle checker on a background thread, once per interval (one second by
 * default), and raises DongleInserted or DongleRemoved only when the result differs from the
 * previous poll. Dispose signals an exit event, waits up to one second for the thread, then aborts
 * it.
 */
using System;
using System.Threading;
using Dalledor.Verify;

namespace Recar2.Protection
{
	internal sealed class DongleCheckerThread : IDisposable
	{
		private readonly IDongleChecker _dongleChecker;
		private readonly TimeSpan _checkInterval;
		private readonly Thread _thread;
		private readonly ManualResetEvent _evtExit;
		/// <summary>
		/// Holds 0 or 1; Interlocked.Exchange in Dispose flips it atomically so teardown runs once
		/// even if Dispose is called concurrently.
		/// </summary>
		private int _isDisposed;

		public event EventHandler DongleInserted;
		public event EventHandler DongleRemoved;

		private void OnDongleInserted()
		{
			DongleInserted?.Invoke(this, EventArgs.Empty);
		}

		private void OnDongleRemoved()
		{
			DongleRemoved?.Invoke(this, EventArgs.Empty);
		}

		public DongleCheckerThread(IDongleChecker dongleChecker, TimeSpan checkInterval, EventHandler onInserted, EventHandler onRemoved)
		{
			Argument.IsNotNull(dongleChecker, "dongleChecker");
			Argument.IsPositive(checkInterval.Ticks, "checkInterval");

			_dongleChecker = dongleChecker;
			_checkInterval = checkInterval;
			_evtExit = new ManualResetEvent(false);

			// Handlers are attached before the thread starts, so the first transition cannot fire
			// with no subscriber.
			if (onInserted != null)
			{
				DongleInserted += onInserted;
			}

			if (onRemoved != null)
			{
				DongleRemoved += onRemoved;
			}

			_thread = new Thread(ThreadProc) { IsBackground = true };
			_thread.Start();
		}

		public DongleCheckerThread(IDongleChecker dongleChecker, EventHandler onInserted, EventHandler onRemoved)
			: this(dongleChecker, TimeSpan.FromSeconds(1), onInserted, onRemoved)
		{
		}

		private void ThreadProc()
		{
			try
			{
				// Starts as present, so a dongle present from the start raises nothing, and one
				// absent at the first poll raises DongleRemoved.
				var prev = true;
				// WaitOne returns true once _evtExit is set and false on timeout, so each timeout
				// is one poll and the first poll comes one full interval after start.
				while (!_evtExit.WaitOne(_checkInterval))
				{
					bool isPresent;
					try
					{
						isPresent = _dongleChecker.IsPresent;
					}
					catch
					{
						// A checker that throws counts as an absent dongle, so an error reports as
						// a removal.
						isPresent = false;
					}

					if (isPresent != prev)
					{
						prev = isPresent;
						if (isPresent)
						{
							OnDongleInserted();
						}
						else
						{
							OnDongleRemoved();
						}
					}
				}
			}
			catch
			{
				// Do nothing
			}
		}

		public void Dispose()
		{
			if (Interlocked.Exchange(ref _isDisposed, 1) != 0)
			{
				return;
			}

			_evtExit.Set();
			if (!_thread.Join(1000))
			{
				try
				{
					_thread.Abort();
				}
				catch
				{
					// Do nothing
				}
			}

			_evtExit.Dispose();
		}
	}
}
