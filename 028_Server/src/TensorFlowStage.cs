/*
 * Wraps several TensorFlow models that vote on one input. The constructor builds one session per
 * graph in the model's stage data, reads its thresholds and input size from the model parameters,
 * and starts a background warm-up. Classify feeds the input to every session, reads the first
 * float of each output, counts the scores above the model threshold, and accepts the input when
 * the positive share exceeds the accept ratio. GetDebugImage runs the same sessions but fetches
 * the preprocessed image instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Gardalor;
using TensorFlow;

/// <summary>
/// One classification stage made of several TensorFlow models voting on the same input
/// </summary>
internal sealed class TensorFlowStage : IDisposable
{
    internal const string FirstTag = "Fv";

    internal const string SecondTag = "YO";

    /// <summary>
    /// Score above which a single model counts as positive
    /// </summary>
    private readonly double _modelThreshold;

    /// <summary>
    /// Sessions of the loaded models
    /// </summary>
    private readonly List<TFSession> _sessions;

    /// <summary>
    /// Share of positive models above which the stage accepts the input
    /// </summary>
    private readonly double _acceptRatio;

    private readonly Size _inputSize;

    private readonly bool _padToSquare;

    public Size InputSize => _inputSize;

    public bool PadToSquare => _padToSquare;

    /// <summary>
    /// Gets a value indicating whether the stage was initialized
    /// </summary>
    public bool IsReady { get; private set; }

    public TensorFlowStage(ClassifierModel model)
    {
        IsReady = true;
        _sessions = new List<TFSession>();
        var parameters = model.Parameters;
        // The model threshold comes from ScaleFactor, the accept ratio from ScoreThreshold, and
        // the padding flag from UseIntegralImage.
        _modelThreshold = parameters.ScaleFactor;
        _acceptRatio = parameters.ScoreThreshold;
        _inputSize = parameters.WindowSize;
        _padToSquare = parameters.UseIntegralImage;
        foreach (var graphData in model.StageData)
        {
            var session = new TFSession(ImageGraphBuilder.BuildPreprocessGraph(new TFBuffer(graphData), InputSize, "inpnode_input"), status: null);
            _sessions.Add(session);
        }

        // The warm-up is not awaited, so IsReady can turn false after the constructor has
        // returned.
        Task.Run(() => WarmUp());
    }

    public void Dispose()
    {
        foreach (var session in _sessions)
        {
            session?.Dispose();
        }
    }

    public WeakClassifier Classify(TFTensor input)
    {
        var positiveCount = 0;
        var scores = new List<double>();
        foreach (var session in _sessions)
        {
            var runner = session.GetRunner();
            TFTensor[] outputs = null;
            try
            {
                runner.AddInput(session.Graph["node_input"][0], input);
                runner.Fetch(session.Graph["output_node0"][0]);
                // A failure is logged and rethrown, so one failing session stops the whole
                // classification.
                outputs = runner.Run();
                var output = outputs[0];
                var byteSize = (int)output.TensorByteSize.ToUInt32();
                var bytes = new byte[byteSize];
                // Only the first four bytes of the copied output are read, as a float score.
                Marshal.Copy(output.Data, bytes, 0, byteSize);
                var score = BitConverter.ToSingle(bytes, 0);
                scores.Add(score);
                if (score > _modelThreshold)
                {
                    positiveCount++;
                }
            }
            catch (Exception e)
            {
                AppLogger.GetLogger()?.LogException(e, "HardHatDetection: Failed to retrieve result from graph");
                throw;
            }
            finally
            {
                if (outputs != null)
                {
                    foreach (var tensor in outputs)
                    {
                        tensor?.Dispose();
                    }
                }
            }
        }

        // Three sessions with two positive scores give about 0.667, which is accepted when the
        // accept ratio is 0.5. With no sessions, both divisions give NaN and the input is not
        // accepted.
        var positiveRatio = (double)positiveCount / _sessions.Count;
        var isAccepted = (double)positiveCount / _sessions.Count > _acceptRatio;
        return new WeakClassifier(scores, positiveRatio, isAccepted);
    }

    public object GetDebugImage(TFTensor input)
    {
        object result = null;
        foreach (var session in _sessions)
        {
            var runner = session.GetRunner();
            TFTensor[] outputs = null;
            try
            {
                runner.AddInput(session.Graph["node_input"][0], input);
                runner.Fetch(session.Graph["ImgBeforeNet"][0]);
                outputs = runner.Run();
                // The value is copied out before the finally block disposes the tensors. Each
                // session overwrites it, so only the last session's image is returned, or null
                // when there are no sessions.
                result = outputs[0].GetValue(true);
            }
            catch (Exception e)
            {
                AppLogger.GetLogger()?.LogException(e, "HardHatDetection: Failed to retrieve debug image from graph");
                throw;
            }
            finally
            {
                if (outputs != null)
                {
                    foreach (var tensor in outputs)
                    {
                        tensor?.Dispose();
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Runs the models once on an empty image to check that they work
    /// </summary>
    private void WarmUp()
    {
        try
        {
            // Classifies a blank image of the input size. Any exception marks the stage as not
            // ready instead of escaping the task.
            using (var tensor = new TFTensor(new ImageData(InputSize.Width, InputSize.Height, DateTime.Now, 24, 0).Data))
            {
                Classify(tensor);
            }
        }
        catch (Exception)
        {
            IsReady = false;
            AppLogger.GetLogger()?.LogInfo("Failed to initialize HardHatDetection.");
        }
    }
}
