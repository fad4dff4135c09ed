using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Analysis;
using HardHatDetection.Common;
using HardHatDetection.Server;

/// <summary>
/// The HardHat detection.
/// </summary>
internal class HardHatDetector2 : IDisposable
{
    /// <summary>
    /// Code of this detection module
    /// </summary>
    internal const string ModuleCode = "Rj";

    /// <summary>
    /// The Server where this is running
    /// </summary>
    private readonly string _serverName;

    /// <summary>
    /// Classifies the reference images of the found heads
    /// </summary>
    private readonly HardHatDetector _hardHatDetector;

    /// <summary>
    /// Finds moving regions on the frame
    /// </summary>
    private readonly MotionRegionDetector _regionDetector;

    /// <summary>
    /// Head detector, that is responsible for helmet color detection
    /// </summary>
    private HeadDetector _headDetector;

    /// <summary>
    /// Initializes a new instance of the <see cref="HardHatDetector2" /> class.
    /// </summary>
    public HardHatDetector2()
    {
        // IsReady starts true so a detector that was never configured does not report a failure;
        // Configure overwrites it with the state of both child detectors.
        IsReady = true;
        var debugFlag = DebugImageWriter.ReadDebugFlag();
        // An empty server name from the debug flag turns off image dumping in SaveImages.
        _serverName = debugFlag.Item2;

        _regionDetector = new MotionRegionDetector();
        _hardHatDetector = new HardHatDetector();
    }

    /// <summary>
    /// Gets a value indicating whether Hardhat detection was correctly initialized or not
    /// </summary>
    public bool IsReady { get; private set; }

    public void Dispose()
    {
        _regionDetector.Dispose();
        _hardHatDetector.Dispose();
        _headDetector?.Dispose();
    }

    public void Configure(Extents area, ImageCropper imageCropper, byte[,] enabledPixels, IClassifierSource classifierSource)
    {
        // Sums every mask byte and compares the sum to the pixel count, so the whole area counts
        // as enabled only when every byte is 1. A mask holding values above 1 can also reach the
        // total.
        var isAllAreaEnabled = enabledPixels.Cast<byte>().Aggregate(0, (current, byteValue) => current + byteValue) == enabledPixels.Length;

        _regionDetector.Configure(area, imageCropper, enabledPixels, isAllAreaEnabled);

        var stages = classifierSource.LoadClassifiers();
        // Single throws when the classifier source holds no stage named stage0_1, or more than
        // one.
        var stage0_1 = stages.Single(stage => stage.Name.Equals("stage0_1"));
        // head detector, that is responsible for helmet color detection
        _headDetector = new HeadDetector(imageCropper, stage0_1, enabledPixels, isAllAreaEnabled);
        // Every stage other than stage0_1 goes to the hard hat classifier, in the order the source
        // returned them.
        var otherStages = stages.Where(stage => !stage.Name.Equals("stage0_1")).ToList();
        _hardHatDetector.Initialize(otherStages, imageCropper);

        // IsReady is true only if both the head detector and the stage chain initialized.
        IsReady = _headDetector.IsInitialized && _hardHatDetector.IsInitialized;
    }

    public IReadOnlyList<DetectionSample> DetectHardHats(ImageData image, MotionMap motionMap)
    {
        var detectionResults = new List<DetectionSample>();
        foreach (var bounds in _regionDetector.DetectRegions(image, motionMap))
        {
            // Each moving region is classified from the head reference image, not from the whole
            // region box.
            var headDetectionResult = _headDetector.Detect(bounds.Tracker, image);
            var detectionResultType = _hardHatDetector.Classify(headDetectionResult.ReferenceImage);
            var detectionResult = new DetectionSample(bounds, headDetectionResult, detectionResultType, image.Timestamp);
            detectionResults.Add(detectionResult);
        }

        // Debug images are written after all regions are classified, so one dump covers the whole
        // frame.
        SaveImages(image, detectionResults);

        return detectionResults;
    }

    /// <summary>
    /// Debug function to save images for each step of processing
    /// </summary>
    /// <param name="image">input image</param>
    /// <param name="detectionResults">image detection result, should be parsed into separated image for separated BBox's</param>
    private void SaveImages(ImageData image, IReadOnlyList<DetectionSample> detectionResults)
    {
        try
        {
            // Dumping is on only when a server name was read from the debug flag.
            if (string.IsNullOrEmpty(_serverName))
            {
                return;
            }

            // The target folder comes from the first line of the HHDEBUG file in the working
            // directory. If the file is missing, the exception is logged and nothing is written.
            using (var sr = new StreamReader("HHDEBUG"))
            {
                var path = sr.ReadLine();
                // If that folder does not exist, c:\temp\HH is created and used instead.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory("c:\\temp\\HH");
                    path = "c:\\temp\\HH";
                }

                DebugImageWriter.SaveImages(image, detectionResults, path);
            }
        }
        catch (Exception e)
        {
            AppLogger.GetLogger()?.LogException(e, "Failed to extract HH images");
        }
    }
}
