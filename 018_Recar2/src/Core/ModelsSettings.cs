/*
 * Persists and restores the per-model settings of a fixed model collection through an object
 * storage: each model's enabled flag, its priority and its stencil weights. Save writes one child
 * object per model, keyed by its Id attribute. Load matches stored children back to existing
 * models by that Id. Apply only raises the internal ApplyRequired event, so changes made through
 * Load or through the models take effect when a subscriber handles that event.
 */
#region Using Directives

using System;
using System.Linq;

using JetBrains.Annotations;

using Dalledor;
using Verify = Dalledor.Verify;
using Dalledor.Storage;

using Recar2.Models;

#endregion

namespace Recar2.Core
{
    /// <summary>Параметры моделей.</summary>
    public sealed class ModelsSettings
    {
        /// <summary>
        /// Raised by Apply; when there is no subscriber, Apply does nothing.
        /// </summary>
        internal event EventHandler ApplyRequired;

        private void OnApplyRequired()
        {
            ApplyRequired?.Invoke(this, EventArgs.Empty);
        }

        internal ModelsSettings([NotNull] ModelCollection collection)
        {
            Verify.Argument.IsNotNull(collection, nameof(collection));

            Models = collection;
        }

        /// <summary>Коллекция доступных моделей.</summary>
        [NotNull]
        public ModelCollection Models { get; }

        /// <summary>Применение предварительно настроенных параметров.</summary>
        public void Apply()
        {
            OnApplyRequired();
        }

        /// <summary>Сохранение параметров.</summary>
        public void Save([NotNull] IObjectStorageWriter writer)
        {
            Verify.Argument.IsNotNull(writer, nameof(writer));

            foreach (ModelInfo model in Models)
            {
                // Each model gets its own child storage, which is closed with EndChildObject below
                // before the next model is begun.
                IObjectStorageWriter modelStorage = writer.BeginChildObject("Model");

                modelStorage.WriteAttribute("Id", model.Id);
                modelStorage.WriteParameter("IsEnabled", model.IsEnabled);
                modelStorage.WriteParameter("Priority", model.Priority);

                // Stencil weights are written as attributes, one entry per stencil, in the order
                // the model enumerates its stencils.
                modelStorage.WriteCollection("Stencils", "Stencil", model.Stencils,
                                             (w, stencilInfo) =>
                                             {
                                                 w.WriteAttribute("Id", stencilInfo.Id);
                                                 w.WriteAttribute("Weight", stencilInfo.Weight);
                                             });

                writer.EndChildObject(modelStorage);
            }
        }

        /// <summary>Загрузка параметров.</summary>
        public void Load([NotNull] IObjectStorageReader reader)
        {
            Verify.Argument.IsNotNull(reader, nameof(reader));

            foreach (IObjectStorageReader modelStorage in reader.GetChildStorages())
            {
                // Stored models whose Id is not in the collection are skipped, and models missing
                // from the storage keep their current values.
                string modelId = modelStorage.ReadAttribute<string>("Id");

                ModelInfo model =
                    Models.FirstOrDefault(m => m.Id == modelId);

                if (model != null)
                {
                    model.IsEnabled = modelStorage.ReadParameter<bool>("IsEnabled");
                    model.Priority = modelStorage.ReadParameter<int>("Priority");

                    IObjectStorageReader stencilsStorage =
                        modelStorage.GetChildStorage("Stencils");

                    // Stencils are also matched by Id, and unknown ones are skipped. A stored
                    // weight goes through the StencilInfo.Weight setter, which checks the range 0
                    // to 1.
                    foreach (IObjectStorageReader stencilStorage in stencilsStorage.GetChildStorages())
                    {
                        string stencilId = stencilStorage.ReadAttribute<string>("Id");

                        StencilInfo stencilInfo = model.Stencils.FirstOrDefault(s => s.Id == stencilId);
                        if (stencilInfo != null)
                        {
                            stencilInfo.Weight = stencilStorage.ReadAttribute<double>("Weight");
                        }
                    }
                }
            }
        }
    }
}
