/*
 * Runs an imported TensorFlow detection model on raw frames, with preprocessing built into the
 * same graph. The constructor loads the native library and builds the graph: the flat byte input
 * is reshaped by a fed shape, scaled so its longer side is 416, padded to 416x416, has its last
 * axis reversed, is divided by 255, cast to float, and wired into the model's "input_1". A
 * background warm-up then runs one detection and clears IsReady if that fails. Detect feeds bytes
 * and shape, then decodes, applies class-wise NMS and filters the results by score.
 */
extern alias Part062;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TensorFlow;
using QueueCounter.Common;
using TensorFlowLoader = Part062::TensorFlowLoader;

internal sealed class QueueCounter2 : IDisposable
{
    internal const string Marker = "rC";

    private readonly TFGraph _graph;
    private readonly TFSession _session;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool _hasGpuDevice;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isReady;

    public bool HasGpuDevice => _hasGpuDevice;

    public bool IsReady
    {
        get => _isReady;
        private set => _isReady = value;
    }

    public QueueCounter2(byte[] modelData)
    {
        IsReady = true;
        // Must run before any TensorFlow object below is created.
        TensorFlowLoader.LoadTensorFlow();

        var buffer = new TFBuffer(modelData);
        _graph = BuildGraph(buffer);

        _session = new TFSession(_graph);
        _hasGpuDevice = _session.ListDevices().Any(dev => dev.DeviceType == DeviceType.GPU);

        // Fire-and-forget: the constructor returns without waiting, so Detect calls can overlap
        // the warm-up run on the same session.
        Task.Run(() => RunWarmUp());
        LogAvailableDevices(_session);
    }

    private static void LogAvailableDevices(TFSession session)
    {
        // Builds one log line per device listed by the session.
        string message = "Available devices";
        foreach (var item in session.ListDevices())
        {
            message += Environment.NewLine;
            message += $"{item.DeviceType} {item.Name} Memory limit = {item.MemoryLimitBytes} byte";
        }
        LogProvider.GetLogger()?.LogInfo(message);
    }

    public void Dispose()
    {
        _graph.Dispose();
        _session.Dispose();
    }

    public IReadOnlyList<Detection> Detect(ChannelFrame frame, float nmsThreshold)
    {
        // The graph reshapes the flat buffer with this [height, width, 3] shape, so the run only
        // succeeds when the data holds Height*Width*3 elements.
        using (var shapeTensor = new TFTensor(new int[] { frame.Image.Height, frame.Image.Width, 3 }))
        using (var imageTensor = new TFTensor(frame.Image.Data))
        {
            // The frame's sensitivity is passed as the score threshold.
            var result = RunGraph(imageTensor, shapeTensor, frame.Sensitivity, nmsThreshold);
            return result;
        }
    }

    private void WarmUp()
    {
        try
        {
            // A 416x416 frame matches the target size, so the resize keeps the same size and no
            // padding is added.
            var image = new Gardalor.ImageData(416, 416, DateTime.Now, 24, 0);
            var frame = new ChannelFrame("", Guid.Empty, image, 0f);
            Detect(frame, 0f);
        }
        catch (Exception)
        {
            IsReady = false;
            LogProvider.GetLogger()?.LogInfo("Failed to initialize QueueCounter.");
        }
    }

    private IReadOnlyList<Detection> RunGraph(TFTensor imageTensor, TFTensor shapeTensor, float scoreThreshold, float nmsThreshold)
    {
        var runner = _session.GetRunner();
        try
        {
            // These names must match the placeholders created in BuildGraph, and "output_node0"
            // must exist in the imported model.
            runner.AddInput(_graph["input_001"][0], imageTensor);
            runner.AddInput(_graph["InputShape"][0], shapeTensor);
            runner.Fetch(_graph["output_node0"][0]);
            var outputs = runner.Run();

            var output = outputs[0];
            var shape = output.Shape;
            // The output is read as a rank-4 jagged float array, which the decoder consumes
            // together with the tensor's shape.
            var values = (float[][][][])output.GetValue(jagged: true);
            var detections = DetectionPostProcessor.DecodeDetections(values, shape, scoreThreshold);

            foreach (var tensor in outputs)
            {
                tensor.Dispose();
            }

            // The score threshold is applied again after NMS, as well as during decoding.
            var filtered = DetectionPostProcessor.ApplyClassWiseNms(detections, nmsThreshold);
            return DetectionPostProcessor.RemoveBoxesBelowScore(filtered, scoreThreshold);
        }
        catch (Exception ex)
        {
            LogProvider.GetLogger()?.LogException(ex, "QueueCounter: failed to retrieve result from graph");
            // Rethrown after logging, so Detect callers still see the exception. WarmUp catches
            // it.
            throw;
        }
    }

    private static TFGraph BuildGraph(TFBuffer modelBuffer)
    {
        // Only axis 3 is flipped, which reverses channel order in the NHWC batch that the padding
        // step produces.
        var reverseAxes = new bool[] { false, false, false, true };
        var graph = new TFGraph();
        var reverseAxesConst = graph.Const(reverseAxes);
        var shape = graph.Placeholder(TFDataType.Int32, null, "InputShape");
        var input = graph.Placeholder(TFDataType.UInt8, null, "input_001");
        var image = graph.Reshape(input, shape);
        var resized = ResizeToInputSize(image, graph);
        var padded = PadToInputSize(resized, graph);
        var reversed = graph.Reverse(padded, reverseAxesConst);
        var normalized = graph.Div(reversed, graph.Const(255f));
        var floatInput = graph.Cast(normalized, TFDataType.Float);
        var options = new TFImportGraphDefOptions();
        // Replaces the model's own "input_1" tensor with the preprocessed float output, so callers
        // feed only the two placeholders above.
        options.AddInputMapping("input_1", 0, floatInput);
        graph.ImportGraphDef(modelBuffer, options);
        return graph;
    }

    /// <summary>
    /// The input is HWC, so height sits at shape index 0 and width at index 1. For a 1920x1080
    /// image, scale = 1920/416 ≈ 4.615, which gives width 416 and height round(1080/4.615) = 234.
    /// </summary>
    private static TFOutput ResizeToInputSize(TFOutput image, TFGraph graph)
    {
        var targetSize = graph.Const(416f, TFDataType.Float);
        var shape = graph.Shape(image);
        var sliceSize = graph.Const(new int[] { 1 });
        var heightBegin = graph.Const(new int[1]);
        var widthBegin = graph.Const(new int[] { 1 });
        var widthSlice = graph.Slice(shape, widthBegin, sliceSize);
        var heightSlice = graph.Slice(shape, heightBegin, sliceSize);
        var width = graph.Cast(widthSlice, TFDataType.Float);
        var height = graph.Cast(heightSlice, TFDataType.Float);
        var maxSide = graph.Maximum(width, height);
        var maxSideFloat = graph.Cast(maxSide, TFDataType.Float);
        var scale = graph.Div(maxSideFloat, targetSize);
        var scaledWidth = graph.Div(width, scale);
        var scaledHeight = graph.Div(height, scale);
        var roundedWidth = graph.Round(scaledWidth);
        var roundedHeight = graph.Round(scaledHeight);
        var newWidth = graph.Cast(roundedWidth, TFDataType.Int32);
        var newHeight = graph.Cast(roundedHeight, TFDataType.Int32);
        var axis = graph.Const(0);
        var newSize = graph.ConcatV2(new TFOutput[] { newHeight, newWidth }, axis);
        // Adds the batch dimension that ResizeBilinear requires, so the result is NHWC.
        var batch = graph.ExpandDims(image, graph.Const(0));
        var resized = graph.ResizeBilinear(batch, newSize);
        return resized;
    }

    /// <summary>
    /// The input is NHWC, so height sits at shape index 1 and width at index 2. The float-to-int
    /// cast truncates, so any odd remainder goes to the bottom or right. For height 233, the
    /// padding is 183, top is 91 and bottom is 92.
    /// </summary>
    private static TFOutput PadToInputSize(TFOutput image, TFGraph graph)
    {
        var targetSize = graph.Const(416f, TFDataType.Float);
        var shape = graph.Shape(image);
        var sliceSize = graph.Const(new int[] { 1 });
        var heightBegin = graph.Const(new int[] { 1 });
        var widthBegin = graph.Const(new int[] { 2 });
        var two = graph.Const(2f, TFDataType.Float);
        var axis = graph.Const(0);
        var noPadding = graph.Const(new int[2]);
        var widthSlice = graph.Slice(shape, widthBegin, sliceSize);
        var heightSlice = graph.Slice(shape, heightBegin, sliceSize);
        var width = graph.Cast(widthSlice, TFDataType.Float);
        var height = graph.Cast(heightSlice, TFDataType.Float);
        var widthPadding = graph.Sub(targetSize, width);
        var halfWidthPadding = graph.Div(widthPadding, two);
        var leftPadding = graph.Cast(halfWidthPadding, TFDataType.Int32);
        var totalWidthPadding = graph.Cast(widthPadding, TFDataType.Int32);
        var rightPadding = graph.Sub(totalWidthPadding, leftPadding);
        var widthPaddings = graph.ConcatV2(new TFOutput[] { leftPadding, rightPadding }, axis);
        var heightPadding = graph.Sub(targetSize, height);
        var halfHeightPadding = graph.Div(heightPadding, two);
        var topPadding = graph.Cast(halfHeightPadding, TFDataType.Int32);
        var totalHeightPadding = graph.Cast(heightPadding, TFDataType.Int32);
        var bottomPadding = graph.Sub(totalHeightPadding, topPadding);
        var heightPaddings = graph.ConcatV2(new TFOutput[] { topPadding, bottomPadding }, axis);
        // One row per axis: batch, height, width, channel. Batch and channel get zero padding.
        var paddings = graph.Stack(new TFOutput[] { noPadding, heightPaddings, widthPaddings, noPadding }, 0, "stack");
        var padded = graph.Pad(image, paddings);
        return padded;
    }

    /// <summary>
    /// Entry point handed to Task.Run in the constructor.
    /// </summary>
    private void RunWarmUp() => WarmUp();
}
