using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalledor.AppUtility;
using Dalledor.Diagnostics.Logs;
using Recar2.Algorithms;
using Recar2.Core;

// The plate models of the Recar2 engine (Recar2.Models) that the repository does not hold, written from their
// callers in 018 (ModelsSettings, StencilInfo, ProtectionServiceModelPrincipal, Kernel, PlateDenormalizer): a model
// (a country's plate types) with its stencils and their weights, and the kernel's repository of the models found
// beside the engine.
namespace Recar2.Models
{
    /// <summary>Who may use a model: the licence.</summary>
    public interface IModelPrincipal
    {
        bool HasPermissionFor(ModelDescription modelDescription);
    }

    public sealed class StencilDescription
    {
        public StencilDescription(string id, double defaultWeight, string sample)
        {
            Id = id;
            DefaultWeight = defaultWeight;
            Sample = sample;
        }

        /// <summary>A sample number of the plate type, drawn on its picture.</summary>
        public string Sample { get; }

        public string Id { get; }

        public double DefaultWeight { get; }
    }

    public sealed class ModelDescription
    {
        public ModelDescription(string id, IEnumerable<StencilDescription> stencils)
        {
            Id = id;
            Stencils = (stencils ?? Enumerable.Empty<StencilDescription>()).ToArray();
        }

        public string Id { get; }

        public IReadOnlyList<StencilDescription> Stencils { get; }
    }

    /// <summary>A stencil as its model file holds it, opened for reading.</summary>
    public sealed class PlateStencilData
    {
        public PlateStencilData(PlateStencil stencil)
        {
            Stencil = stencil ?? throw new ArgumentNullException(nameof(stencil));
        }

        public PlateStencil Stencil { get; }
    }

    /// <summary>A model in use: enabled or not, its priority and its stencils with their weights.</summary>
    public sealed class ModelInfo
    {
        public ModelInfo(ModelDescription description)
        {
            Description = description ?? throw new ArgumentNullException(nameof(description));
            Stencils = description.Stencils.Select(s => new StencilInfo(this, s)).ToArray();
        }

        public ModelDescription Description { get; }

        public string Id => Description.Id;

        public bool IsEnabled { get; set; } = true;

        public int Priority { get; set; }

        public IReadOnlyList<StencilInfo> Stencils { get; }

        public override string ToString() => Id;
    }
}

namespace Recar2.Core
{
    using Recar2.Models;

    public sealed class ModelCollection : IReadOnlyList<ModelInfo>
    {
        private readonly List<ModelInfo> _models = new List<ModelInfo>();

        public int Count => _models.Count;

        public ModelInfo this[int index] => _models[index];

        internal void Reset(IEnumerable<ModelInfo> models)
        {
            _models.Clear();
            _models.AddRange(models);
        }

        public IEnumerator<ModelInfo> GetEnumerator() => _models.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The models found beside the engine: one file a model, "&lt;model id&gt;.model", kept when the licence permits
    /// it. Their contents are encrypted for the dongle and read by the native recognizer, which is not rebuilt here:
    /// the repository holds no model file, and a model found carries no stencil.
    /// </summary>
    internal sealed class ModelsRepository : IModelProvider, IStencilWeightsProvider
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();
        private readonly IDecoder _decoder;
        private readonly IModelPrincipal _principal;
        private readonly string _directory;
        private readonly ModelCollection _models = new ModelCollection();

        public ModelsRepository(IDecoder decoder, IModelPrincipal principal, string directory)
        {
            _decoder = decoder;
            _principal = principal ?? throw new ArgumentNullException(nameof(principal));
            _directory = directory ?? throw new ArgumentNullException(nameof(directory));
            Settings = new ModelsSettings(_models);
        }

        public ModelsSettings Settings { get; }

        public IEnumerable<ModelInfo> PlateModels => _models.Where(m => m.IsEnabled).OrderBy(m => m.Priority);

        public void LoadModels()
        {
            var previous = _models.ToDictionary(m => m.Id);
            var found = Directory.Exists(_directory) ? Directory.GetFiles(_directory, "*.model") : new string[0];
            var models = new List<ModelInfo>();
            foreach (var file in found)
            {
                var description = new ModelDescription(Path.GetFileNameWithoutExtension(file), null);
                if (!_principal.HasPermissionFor(description))
                {
                    Log.Warn($"Model '{description.Id}' is not licensed.");
                    continue;
                }
                var model = new ModelInfo(description);
                if (previous.TryGetValue(model.Id, out var old))
                {
                    model.IsEnabled = old.IsEnabled;
                    model.Priority = old.Priority;
                }
                models.Add(model);
            }
            _models.Reset(models);
            Log.Info($"Models: {string.Join(", ", models)}.");
        }

        public double GetWeight(string stencilId) =>
            _models.SelectMany(m => m.Stencils).FirstOrDefault(s => s.Id == stencilId)?.Weight ?? 0;
    }
}
