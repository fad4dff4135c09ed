/*
 * Finds a head or upper body inside a detected person region with a TensorFlow graph, and crops it
 * when the score is high enough. Detect cuts part of the region out of the frame and scales it to
 * the network input size. It masks the scaled copy unless frames are persisted, runs the graph,
 * and maps the returned fractional box back to crop pixels. The constructor builds the session and
 * starts a warm-up inference on a background task; if that fails, IsInitialized turns false.
 * Inference, debug images and warm-up all share the one session, which Dispose releases once.
 */
using HardHatDetection.Common;
using Gardalor;
using Gardalor.Analysis;
using System;
using System.Drawing;
using System.Linq;
using TensorFlow;

namespace HardHatDetection.Server
{
    /// <summary>
    /// Wraps all access to the TensorFlow inference graph
    /// </summary>
    internal sealed class HeadDetector : IDisposable
    {
        private readonly ImageCropper _imageHelper;
        private readonly Size _inputTensorSize;
        private readonly bool _persistedFrames;
        private readonly TFSession _tfSession;
        private readonly double _headConfidenceThreshold;
        private readonly byte[,] _networkMask;
        private bool _disposed;

        public HeadDetector(
            ImageCropper imageHelper, ClassifierModel firstStage, byte[,] networkMask, bool persistedFrames)
        {
            _imageHelper = imageHelper;
            // The stage window size doubles as the tensor input size, and the next line reuses the
            // stage ScaleFactor as the score threshold for cropping.
            _inputTensorSize = firstStage.Parameters.WindowSize;
            _headConfidenceThreshold = firstStage.Parameters.ScaleFactor;
            _disposed = false;
            // Set true before the warm-up starts; only a failed warm-up sets it false later, so
            // callers can read true while the test is still running.
            IsInitialized = true;
            _networkMask = networkMask;
            _persistedFrames = persistedFrames;

            //Create and load Tensorflow graphs
            var Tfbuffer = new TFBuffer(firstStage.StageData.Single());

            var tFGraph = ImageGraphBuilder.BuildPreprocessGraph(Tfbuffer, _inputTensorSize, "input_3");
            _tfSession = new TFSession(tFGraph);
            // The constructor does not wait for this task; exceptions from the warm-up are caught
            // inside InitializeNetwork.
            System.Threading.Tasks.Task.Run(() => FaceNetLoadTest());
        }

        public bool IsInitialized { get; private set; }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _tfSession.Dispose();
            _disposed = true;
        }

        public FrameDetection Detect(DetectionRegion region, ImageData imageData)
        {
            var upperImage = _imageHelper.CreatePatternImage(
                imageData, region.Bounds, 0d, 0.2, 0.4);

            var resizedUpperImage = _imageHelper.ScaleImageLowQuality(upperImage, _inputTensorSize.Width, _inputTensorSize.Height);
            // Ratio of crop pixels to tensor pixels: a 400 px wide crop scaled to a 200 px tensor
            // gives 2.0, which is used to map coordinates in both directions.
            var relativeScaling = (double)upperImage.Width / resizedUpperImage.Width;
            // The mask is drawn on the scaled copy before inference, so the network sees it; with
            // persisted frames this step is skipped.
            if (!_persistedFrames) ApplyNetworkMask(imageData, region, relativeScaling, resizedUpperImage);

            var nodeLayersFromConcat = RunInference(resizedUpperImage);
            return CreateHardHatDetectionResult(nodeLayersFromConcat, upperImage, relativeScaling);
        }

        public object GetDebugImage(ImageData inputImage)
        {
            using (TFTensor tFInput = new TFTensor(inputImage.Data))
                return GetDebugImage(tFInput);
        }

        internal ScoredRegion RunInference(ImageData inputImage)
        {
            using (TFTensor tfInputTensor = new TFTensor(inputImage.Data))
                return GetObjectDetectionLayersFromTensor(tfInputTensor);
        }

        private static float StandardSigmoid(float input)
        {
            // Turns the raw network logit into a score from 0 to 1; an input of 0 gives 0.5.
            return 1f / (1f + (float)Math.Exp(-input));
        }

        private FrameDetection CreateHardHatDetectionResult(
            ScoredRegion nodeLayersFromConcat,
            ImageData image,
            double relativeScaling)
        {
            // Box values are treated as fractions of the tensor input. Multiplying by tensor size
            // and relativeScaling gives crop pixels: X 0.25 with width 128 and scaling 2.0 becomes
            // 64.
            var upperBodyNetworkRectangleRelative = nodeLayersFromConcat.Bounds;
            upperBodyNetworkRectangleRelative.X *= (_inputTensorSize.Width  * relativeScaling);
            upperBodyNetworkRectangleRelative.Y *= (_inputTensorSize.Height * relativeScaling);
            upperBodyNetworkRectangleRelative.Height *= (_inputTensorSize.Height * relativeScaling);
            upperBodyNetworkRectangleRelative.Width *= (_inputTensorSize.Width  * relativeScaling);

            // The casts truncate toward zero, so 64.9 becomes 64.
            var upperBodyRectPoint = new Point((int)upperBodyNetworkRectangleRelative.X, (int)upperBodyNetworkRectangleRelative.Y);
            var upperBodyRectSize = new Size((int)upperBodyNetworkRectangleRelative.Width, (int)upperBodyNetworkRectangleRelative.Height);
            var upperBodyRectangle = new Rectangle(upperBodyRectPoint, upperBodyRectSize);
            ImageData imageUpperBody = null;
            // The comparison is strict: a score equal to the threshold gives no crop, and the
            // result then carries a null upper body image.
            if (nodeLayersFromConcat.Score > _headConfidenceThreshold)
            {
                imageUpperBody = _imageHelper.CreatePatternImage(image, upperBodyRectangle, 0d, 0d, 1.0);
            }
            // The result keeps both the raw fractional box and the pixel rectangle.
            return new FrameDetection(
                image, imageUpperBody, nodeLayersFromConcat.Bounds, upperBodyRectangle);
        }

        private void ApplyNetworkMask(ImageData upperImage, DetectionRegion region, double relativeScaling, ImageData resizedUpperBodyImage)
        {
            // Maps the region into scaled coordinates: it skips 10% of the width on the left and
            // keeps 80% of the width and 40% of the height from the top. Region left 100, top 50,
            // width 200, height 300 at scaling 2 gives x 60, y 25, width 80, height 60.
            var xf = (int)((region.Bounds.Left + 0.2 * region.Bounds.Width * 0.5) / relativeScaling);
            var yf = Math.Max(0, (int)(region.Bounds.Top / relativeScaling));
            var deltaXf = (int)(region.Bounds.Width * 0.8 / relativeScaling);
            var deltaYf = (int)(region.Bounds.Height * 0.4 / relativeScaling);

            var rct = new Rectangle(xf, yf, deltaXf, deltaYf);
            // GetLength(1) is the mask's column count, and the upperImage parameter is the full
            // frame passed by Detect. Width 1920, 96 columns and scaling 2 give a factor of 10.
            var maskResizeFactor = (double)upperImage.Width / _networkMask.GetLength(1) / relativeScaling;
            _imageHelper.ApplyMask(resizedUpperBodyImage, rct, _networkMask, maskResizeFactor);
        }

        private ScoredRegion GetObjectDetectionLayersFromTensor(TFTensor inputTensor)
        {
            float headConfidence = 0.0f;
            System.Windows.Rect rect = default(System.Windows.Rect);
            var runner = _tfSession.GetRunner();
            TFTensor[] runnerRunResult = null;
            try
            {
                // Feeds node_input and fetches output_node0. Row 0 of the result holds two corner
                // points in elements 0 to 3 and a confidence logit in element 4.
                runner.AddInput(_tfSession.Graph["node_input"][0], inputTensor);
                runner.Fetch(_tfSession.Graph["output_node0"][0]);
                runnerRunResult = runner.Run();
                var rawResult = (float[][])runnerRunResult[0].GetValue(jagged: true);
                headConfidence = StandardSigmoid(rawResult[0][4]);
                rect = new System.Windows.Rect(
                    new System.Windows.Point(rawResult[0][0], rawResult[0][1]),
                    new System.Windows.Point(rawResult[0][2], rawResult[0][3]));
            }
            catch (Exception exception)
            {
                AppLogger.GetLogger()?.LogException(exception, "HardHatDetection: Failed to retrieve result from graph 1");
                // The failure is logged and rethrown, so Detect's caller and the warm-up both see
                // the exception.
                throw;
            }
            finally
            {
                // Output tensors are disposed whether or not reading succeeded; the input tensor
                // is disposed by the caller's using block.
                if (runnerRunResult != null)
                    foreach (var tensor in runnerRunResult)
                        tensor?.Dispose();
            }

            return new ScoredRegion(headConfidence, rect);
        }

        private object GetDebugImage(TFTensor tfInput)
        {
            object debugImageBuffer = null;
            var runner = _tfSession.GetRunner();
            TFTensor[] runnerRunResult = null;
            try
            {
                runner.AddInput(_tfSession.Graph["node_input"][0], tfInput);
                runner.Fetch(_tfSession.Graph["ImgBeforeNet"][0]);
                runnerRunResult = runner.Run();
                debugImageBuffer = runnerRunResult[0].GetValue(jagged: true);
            }
            catch (Exception exception)
            {
                // Unlike inference, a failure here is only logged, and null is returned.
                AppLogger.GetLogger()?.LogException(exception, "HeadDetector: Failed to retrieve debug image from graph");
            }
            finally
            {
                if (runnerRunResult != null)
                    foreach (var tensor in runnerRunResult)
                        tensor?.Dispose();
            }

            return debugImageBuffer;
        }

        private void InitializeNetwork()
        {
            try
            {
                // A blank frame of tensor size sends one inference through the session to check
                // that the graph runs.
                var image = new ImageData(_inputTensorSize.Width, _inputTensorSize.Height, DateTime.Now, 24, 0);
                RunInference(image);
            }
            catch (Exception)
            {
                // Any exception marks the detector as uninitialized; nothing here sets the flag
                // back to true.
                IsInitialized = false;
                AppLogger.GetLogger()?.LogInfo("Failed to initialize HardHatDetection.");
            }
        }

        private void FaceNetLoadTest()
        {
            InitializeNetwork();
        }
    }
}
