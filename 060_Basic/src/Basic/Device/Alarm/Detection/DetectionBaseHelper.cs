/*
 * Base for motion-detection helpers. It keeps a list of detection areas and passes each piece of
 * raw data to every area through the subclass's _ProcessDetectionData. It then reports either the
 * rectangles of detected areas or a no-detection callback. Initialize must run first: it builds
 * the list through UpdateAreaSettings, falls back to SetDefaultArea when the list is empty, and,
 * if enabled, starts a thread that rebuilds the list every 60 s. Rebuilds fill a separate list and
 * swap it in whole. FreeResources stops that thread.
 */
using Gardalor.RealTimeFrameProviding;
using System;
using System.Threading;
using System.Windows;
namespace Basic.Device.Alarm.Detection
{
	public abstract class DetectionBaseHelper<TData, TArea> where TArea : DetectionArea, new()
	{
		private const int MaxStateHoldingPeriod = 1000;
		private const int AreasUpdateTimeout = 60000;
		protected ConnectionParameters ConParams;
		protected readonly CgiExecutor CgiCommandExecutor = new CgiExecutor(false);
		/// <summary>
		/// Volatile and replaced by whole-list swaps, so ProcessDetectionData on another thread
		/// sees either the old or the new list.
		/// </summary>
		private volatile System.Collections.Generic.List<TArea> _areas = new System.Collections.Generic.List<TArea>();
		private System.Collections.Generic.List<TArea> _areasUpdating;
		private System.Threading.Thread _thUpdater;
		private readonly System.Action<System.Windows.Rect[]> _proccessMDresults;
		private readonly System.Action _processNoDetection;
		private readonly bool _isUsingAreasUpdating;
		private System.Nullable<int> _lastStateUpdateTime;
		private LeaksSentinel _leaksSentinel;
		protected virtual bool IsNullableDataAllowed
		{
			get
			{
				return false;
			}
		}
		protected DetectionBaseHelper(ConnectionParameters connectionParameters, System.Action<System.Windows.Rect[]> proccessMDresults, System.Action processNoDetection, bool isUsingAreasUpdating)
		{
			this.ConParams = connectionParameters;
			this._proccessMDresults = proccessMDresults;
			this._processNoDetection = processNoDetection;
			this._isUsingAreasUpdating = isUsingAreasUpdating;
		}

		public virtual void Initialize()
		{
			// If UpdateAreaSettings fails, this fresh empty list stays in place and the default
			// area is applied to it.
			this._areas = new System.Collections.Generic.List<TArea>();
			this.UpdateAreaSettings();
			if (this._areas.Count == 0)
			{
				this.SetDefaultArea();
			}
			if (this._isUsingAreasUpdating)
			{
				this._thUpdater = ThreadFactory.CreateThread("UpdateAreasThread", new System.Threading.ThreadStart(this.AreasUpdateThreadFunc));
				this._thUpdater.Start();
				this._leaksSentinel = new LeaksSentinel(this);
			}
		}

		public void FreeResources()
		{
			try
			{
				if (this._thUpdater != null)
				{
					this._leaksSentinel.Dispose();
					ThreadStopper.StopThread(this._thUpdater);
					this._thUpdater = null;
				}
			}
			catch (System.OutOfMemoryException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex, "Произошла ошибка при осовобождении ресурсов");
			}
		}

		/// <summary>
		/// The default fills the list with one new TArea(), so Initialize reaches SetDefaultArea
		/// only when an override adds none or the update fails.
		/// </summary>
		protected virtual void _UpdateAreaSettings()
		{
			this.AddArea(new TArea());
		}
		private void UpdateAreaSettings()
		{
			try
			{
				this._areasUpdating = new System.Collections.Generic.List<TArea>();
				this._UpdateAreaSettings();
				// The swap happens only after the subclass has finished filling the list; on an
				// exception the previous list stays in use.
				System.Threading.Interlocked.Exchange<System.Collections.Generic.List<TArea>>(ref this._areas, this._areasUpdating);
			}
			catch (System.OutOfMemoryException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex, "Произошла ошибка при обновлении зон");
			}
		}

		protected virtual void _SetDefaultArea()
		{
		}
		private void SetDefaultArea()
		{
			try
			{
				// Aliasing the live list makes AddArea inside _SetDefaultArea add straight into
				// _areas, with no swap.
				this._areasUpdating = this._areas;
				this._SetDefaultArea();
			}
			catch (System.OutOfMemoryException)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex, "Произошла ошибка при установке зоны по умолчанию");
			}
		}

		private void AreasUpdateThreadFunc()
		{
			try
			{
				while (true)
				{
					System.Threading.Thread.Sleep(60000);
					this.UpdateAreaSettings();
				}
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex, "Произошла ошибка при обновлении зон");
			}
		}

		public void ProcessDetectionData(TData rawDetectionData)
		{
			bool unchanged = true;
			System.Collections.Generic.List<System.Windows.Rect> detectedRects = new System.Collections.Generic.List<System.Windows.Rect>();
			if (object.Equals(null, rawDetectionData) && !this.IsNullableDataAllowed)
			{
				return;
			}
			foreach (TArea area in this._areas)
			{
				bool? newState;
				try
				{
					newState = this._ProcessDetectionData(area, rawDetectionData);
				}
				catch (System.OutOfMemoryException)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					// A failing area counts as not detected, so one bad area does not stop the
					// others from being checked.
					newState = new bool?(false);
					Logger.LogException(ex, "Произошла ошибка при обработке данных детекции");
				}
				if (newState.HasValue)
				{
					bool isDetected = area.IsDetected;
					// unchanged stays true only while no area has changed state.
					if (!(newState.GetValueOrDefault() == isDetected & newState.HasValue))
					{
						unchanged = false;
						area.IsDetected = newState.Value;
					}
				}
				if (area.IsDetected)
				{
					detectedRects.Add(new System.Windows.Rect(area.X, area.Y, area.Width, area.Height));
				}
			}
			// When nothing changed, report again only once the time helper says the 1000 ms period
			// has passed; any change is reported at once.
			if (unchanged && !TimeHelper.IsTimeElapsed(ref this._lastStateUpdateTime, 1000.0, false))
			{
				return;
			}
			// For example, if area A turns true and area B returns null while already detected,
			// both rectangles are sent in one array.
			if (detectedRects.Count > 0)
			{
				this._proccessMDresults.Invoke(detectedRects.ToArray());
				return;
			}
			this._processNoDetection.Invoke();
		}

		protected abstract bool? _ProcessDetectionData(DetectionArea area, TData rawDetectionData);

		protected void AddArea(TArea area)
		{
			this._areasUpdating.Add(area);
		}

		protected int AreasCount => this._areas.Count;
	}
}
