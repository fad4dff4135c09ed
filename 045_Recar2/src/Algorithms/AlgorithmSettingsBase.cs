using System;
using System.Collections.Generic;
using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Setup.Settings;
using Dalledor.Storage;

namespace Recar2.Algorithms
{
    /// <summary>
    /// Base class for algorithm settings.
    /// </summary>
    /// <typeparam name="T">The algorithm parameters type.</typeparam>
    public abstract class AlgorithmSettingsBase<T> : IAlgorithmSettings<T>
        where T : class
    {
        /// <summary>
        /// Video channel mode.
        /// </summary>
        protected VideoChannelMode VideoChannelMode { get; }

        /// <summary>
        /// Gets the list of algorithm settings.
        /// </summary>
        public IReadOnlyList<IGeneralSetting> Settings { get; protected set; }

        /// <summary>
        /// Resets settings to their default values.
        /// </summary>
        /// <remarks>
        /// Passes a virtual method <see cref="IGeneralSetting.SetDefault"/> call to all items in <see cref="Settings"/> collection.
        /// </remarks>
        public virtual void SetDefaults()
        {
            // Settings must already be assigned by the derived class; a null list makes the
            // foreach throw. Items are reset in list order.
            foreach (var setting in Settings)
            {
                setting.SetDefault();
            }
        }

        /// <summary>
        /// Saves settings using <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">An instance of <see cref="IObjectStorageWriter"/> to save settings to.</param>
        /// <exception cref="ArgumentNullException"><paramref name="writer"/> is null.</exception>
        public virtual void Save(IObjectStorageWriter writer)
        {
            Verify.Argument.IsNotNull(writer, nameof(writer));
            foreach (var setting in Settings)
            {
                // Every setting is written with SerializationFlags.CommonOnly, while Load passes
                // no flags.
                setting.SaveToConfig(writer, SerializationFlags.CommonOnly);
            }
        }

        /// <summary>
        /// Loads settings using <paramref name="reader"/>.
        /// </summary>
        /// <param name="reader">An instance of <see cref="IObjectStorageReader"/> to load settings from.</param>
        /// <exception cref="ArgumentNullException"><paramref name="reader"/> is null.</exception>
        public virtual void Load(IObjectStorageReader reader)
        {
            Verify.Argument.IsNotNull(reader, nameof(reader));
            foreach (var setting in Settings)
            {
                // Settings are read in the same list order that Save writes them.
                setting.LoadFromConfig(reader);
            }
        }

        /// <summary>
        /// Copies values of all settings of this instance to <paramref name="target"/>.
        /// </summary>
        /// <remarks>If both instances have the same reference, no action is taken.</remarks>
        /// <param name="target">An instance of <see cref="AlgorithmSettingsBase{T}"/> to copy settings to.</param>
        /// <exception cref="ArgumentNullException"><paramref name="target"/> is null.</exception>
        public void CopyTo(AlgorithmSettingsBase<T> target)
        {
            Verify.Argument.IsNotNull(target, nameof(target));
            // The class declares no equality operator, so this is a reference check and copying an
            // instance onto itself is skipped.
            if (target != this)
            {
                // The copy goes through a T snapshot: the source builds it and the target fetches
                // from it. Only what T carries is transferred, and the two Settings lists do not
                // need to match item for item.
                var parameters = GetSnapshot();
                target.Fetch(parameters);
            }
        }

        /// <summary>
        /// Gets algorithm parameters from current settings.
        /// </summary>
        public abstract T GetSnapshot();

        /// <summary>
        /// Fetches settings values from <paramref name="parameters"/>.
        /// </summary>
        /// <param name="parameters">An instance of <typeparamref name="T"/> to fetch settings values from.</param>
        public abstract void Fetch(T parameters);
    }
}
