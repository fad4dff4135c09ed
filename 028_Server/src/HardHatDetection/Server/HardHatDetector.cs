/*
 * Classifies one image as a person with or without a hard hat, using a single-stage classifier
 * pipeline. Initialize must run first: it configures the pipeline and takes the stage window size.
 * Classify scales each image to that size, evaluates it, and maps the pipeline's integer output to
 * a result type.
 */
using HardHatDetection.Common;
using Gardalor;
using Gardalor.Analysis;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace HardHatDetection.Server
{
    internal sealed class HardHatDetector : IDisposable
    {
        private readonly DetectionPipeline _trackedTrajectories;
        private ImageCropper _imageHelperValue;
        private Size _trackingImageSizeValue;

        public HardHatDetector()
        {
            _trackedTrajectories = new DetectionPipeline();
        }

        public bool IsInitialized => _trackedTrajectories.IsReady;

        public void Dispose()
        {
            _trackedTrajectories.Dispose();
        }

        public void Initialize(IEnumerable<ClassifierModel> stages, ImageCropper imageHelper)
        {
            var stageList = stages as IList<ClassifierModel> ?? stages.ToList();
            _trackedTrajectories.Configure(stageList);
            // Single throws unless exactly one stage is supplied, and this happens after the
            // pipeline has already been configured with the list.
            _trackingImageSizeValue = stageList.Select(stage => stage.Parameters.WindowSize).Single();
            _imageHelperValue = imageHelper;
        }

        public DetectionResultType Classify(ImageData image)
        {
            var originalImage = CropOriginalImage(image);
            return ConvertToDetectionResult(_trackedTrajectories.Evaluate(originalImage).Scale);
        }

        /// <summary>
        /// Class 1 means hard hat and 0 means undefined; any other value, such as 2 or -1, falls
        /// through to without hard hat.
        /// </summary>
        private static DetectionResultType ConvertToDetectionResult(int predictedClass)
        {
            if (predictedClass == 1) return DetectionResultType.HumanInHardHat;
            if (predictedClass == 0) return DetectionResultType.Undefined;
            return DetectionResultType.HumanWithoutHardHat;
        }

        private ImageData CropOriginalImage(ImageData imageData)
        {
            // A null image stays null and is handed to Evaluate as is.
            return imageData == null ? null : _imageHelperValue.ScaleImageTo(imageData, _trackingImageSizeValue.Width, _trackingImageSizeValue.Height);
        }
    }
}
