using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using TensorFlow;

/// <summary>
/// Class for TensorFlow execution on a list of stages
/// </summary>
internal sealed class DetectionPipeline : IDisposable
{
    /// <summary>
    /// Code of this pipeline module
    /// </summary>
    internal const string PipelineCode = "Vd";

    /// <summary>
    /// Collection of stage executors that represent TF models
    /// </summary>
    private readonly List<TensorFlowStage> _stagesList;

    /// <summary>
    /// Count of initialized stages
    /// </summary>
    public int StageCount => _stagesList.Count;

    /// <summary>
    /// Gets a value indicating whether executor is initialized
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="DetectionPipeline" /> class.
    /// </summary>
    public DetectionPipeline()
    {
        TensorFlowLoader.LoadTensorFlow();
        _stagesList = new List<TensorFlowStage>();
        // IsReady starts true and each stage added by Configure can only clear it, never set it
        // back.
        IsReady = true;
    }

    /// <summary>
    /// Initialize the detectors from stages description
    /// </summary>
    /// <param name="stages">stages description</param>
    public void Configure(IEnumerable<ClassifierModel> stages)
    {
        var stageExecCollection = stages.Select(stage => new TensorFlowStage(stage)).ToList();
        // Stages are appended and never removed, so calling Configure again adds to the existing
        // chain.
        _stagesList.AddRange(stageExecCollection);

        foreach (var stage in stageExecCollection)
        {
            // One stage whose warm-up has already failed makes the whole pipeline not ready. A
            // warm-up that fails later is not seen here.
            IsReady &= stage.IsReady;
        }
    }

    public void Dispose()
    {
        _stagesList.ForEach(s => s?.Dispose());
    }

    public ScaleLevel Evaluate(ImageData imageData)
    {
        if (imageData == null)
        {
            // A missing image gives result code -1, kept apart from 0 (rejected) and 1 (accepted).
            return new ScaleLevel(-1);
        }

        return InferStages(imageData);
    }

    private ScaleLevel InferStages(ImageData imageData)
    {
        // The stages form a cascade. The result is 1 only if every stage accepts, and 0 if any
        // stage rejects or there are no stages.
        var resultCode = 0;
        var stageResults = new List<WeakClassifier>(_stagesList.Count);
        foreach (var exec in _stagesList)
        {
            WeakClassifier stageInference;
            // A fresh tensor is built from the image for each stage, and each is disposed after
            // use.
            using (var tensor = new TFTensor(imageData.Data))
            {
                stageInference = exec.Classify(tensor);
                stageResults.Add(stageInference);
            }

            if (!stageInference.IsAccepted)
            {
                // The first rejection stops the cascade, so WeakClassifiers holds the rejecting
                // stage as the last entry.
                resultCode = 0;
                break;
            }
            resultCode = 1;
        }

        var inferenceResult = new ScaleLevel(resultCode);
        inferenceResult.WeakClassifiers.AddRange(stageResults);
        return inferenceResult;
    }

    public IReadOnlyList<object> EvaluateBatch(IReadOnlyList<ImageData> imageData)
    {
        var inferenceResults = new List<object>();

        foreach (var image in imageData)
        {
            if (image == null)
            {
                // A null image adds a single -1 entry, while a real image adds one entry per
                // stage, so the list is not one entry per image.
                inferenceResults.Add(new ScaleLevel(-1));
                continue;
            }

            foreach (var exec in _stagesList)
            {
                using (var tensor = new TFTensor(image.Data))
                {
                    var inference = exec.GetDebugImage(tensor);
                    inferenceResults.Add(inference);
                }
            }
        }

        return inferenceResults;
    }
}
