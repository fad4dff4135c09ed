/*
 * Holds the features attached to one video channel and dispatches frame hooks and configuration to
 * them according to the interfaces each one implements. Add and Remove rebuild three cached arrays
 * (pre-process, post-process and configuration) from the master list. The per-frame loops
 * therefore iterate a fixed snapshot, and a feature that implements several interfaces appears in
 * each matching array. Configuration lives under a "Features" child, with one sub-child per
 * feature Name. After Dispose every public method throws through Verify.State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Storage;
using Dalledor.Video;

namespace Recar2.Core
{
    /// <summary>
    /// Предоставляет функционал, регулирующий расширяемость приложения.
    /// </summary>
    public sealed class VideoChannelFeatures : IDisposable
    {
        /// <summary>
        /// Returns the first registered feature assignable to T in registration order, or default
        /// when there is none.
        /// </summary>
        public T Get<T>() where T : IVideoChannelFeature
        {
            Verify.State.IsNotDisposed(this, IsDisposed);

            return _features.OfType<T>().FirstOrDefault();
        }

        public void Add(IVideoChannelFeature feature)
        {
            Verify.State.IsNotDisposed(this, IsDisposed);
            Verify.Argument.IsNotNull(feature, nameof(feature));

            // Duplicates are not rejected. The same instance added twice runs its hooks twice, and
            // List.Remove takes out only one occurrence.
            _features.Add(feature);
            // Rebuilding after every change keeps registration order in each array. It also means
            // a loop already running keeps its old array, even if a feature adds or removes
            // features during dispatch.
            _preprocessFeatures = _features.OfType<IVideoChannelPreProcessFeature>().ToArray();
            _postprocessFeatures = _features.OfType<IVideoChannelPostProcessFeature>().ToArray();
            _configurationFeatures = _features.OfType<IVideoChannelConfigurationFeature>().ToArray();
        }

        public void Remove(IVideoChannelFeature feature)
        {
            Verify.State.IsNotDisposed(this, IsDisposed);
            Verify.Argument.IsNotNull(feature, nameof(feature));

            // The arrays are rebuilt only when something was actually removed. An unknown feature
            // is a silent no-op.
            if (_features.Remove(feature))
            {
                _preprocessFeatures = _features.OfType<IVideoChannelPreProcessFeature>().ToArray();
                _postprocessFeatures = _features.OfType<IVideoChannelPostProcessFeature>().ToArray();
                _configurationFeatures = _features.OfType<IVideoChannelConfigurationFeature>().ToArray();
            }
        }

        public void PreProcessVideoFrame(MatrixUpdatedEventArgs e)
        {
            Verify.State.IsNotDisposed(this, IsDisposed);

            // Features run sequentially in registration order; an exception from one stops the
            // rest for this frame.
            foreach (var feature in _preprocessFeatures)
                feature.OnMatrixUpdated(e);
        }

        public void PostProcessVideoFrame(MatrixUpdatedEventArgs e)
        {
            Verify.State.IsNotDisposed(this, IsDisposed);

            foreach (var feature in _postprocessFeatures)
                feature.OnMatrixUpdated(e);
        }

        public void SaveConfiguration(IObjectStorageWriter writer)
        {
            Verify.State.IsNotDisposed(this, IsDisposed);
            Verify.Argument.IsNotNull(writer, nameof(writer));

            // With no configuration features, nothing is written, not even an empty "Features"
            // child.
            if (_configurationFeatures.Length <= 0)
                return;

            var featuresWriter = writer.BeginChildObject("Features");
            foreach (var feature in _configurationFeatures)
            {
                // The feature's Name is the child key, so renaming a feature orphans its saved
                // settings.
                var childWriter = featuresWriter.BeginChildObject(feature.Name);
                feature.Save(childWriter);
                featuresWriter.EndChildObject(childWriter);
            }
            writer.EndChildObject(featuresWriter);
        }

        public void LoadConfiguration(IObjectStorageReader reader)
        {
            Verify.State.IsNotDisposed(this, IsDisposed);
            Verify.Argument.IsNotNull(reader, nameof(reader));

            if (_configurationFeatures.Length <= 0)
                return;

            // If the "Features" node is missing, every configuration feature gets SetDefaults. If
            // only one feature's child is missing, only that feature does.
            var featuresReader = reader.TryGetChildStorage("Features");
            if (featuresReader != null)
            {
                foreach (var feature in _configurationFeatures)
                {
                    var childReader = featuresReader.TryGetChildStorage(feature.Name);
                    if (childReader != null)
                        feature.Load(childReader);
                    else
                        feature.SetDefaults();
                }
            }
            else
            {
                foreach (var feature in _configurationFeatures)
                    feature.SetDefaults();

            }
        }

        #region IDisposable Members

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                // Only features implementing IDisposable are disposed. The list is kept, but every
                // later call fails the disposed check.
                foreach (var feature in _features)
                    (feature as IDisposable)?.Dispose();

                IsDisposed = true;
            }
        }
        #endregion IDisposable Members

        private readonly List<IVideoChannelFeature> _features = new List<IVideoChannelFeature>();
        /// <summary>
        /// The arrays start empty, so dispatching frames before any Add does nothing.
        /// </summary>
        private IVideoChannelPreProcessFeature[] _preprocessFeatures = new IVideoChannelPreProcessFeature[0];
        private IVideoChannelPostProcessFeature[] _postprocessFeatures = new IVideoChannelPostProcessFeature[0];
        private IVideoChannelConfigurationFeature[] _configurationFeatures = new IVideoChannelConfigurationFeature[0];
    }
}
