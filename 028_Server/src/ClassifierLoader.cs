/*
 * Loads one classifier model per subdirectory of the "cls" folder under the application directory,
 * in sorted path order. For each subdirectory, ParseStageParameters reads stageparams.txt into a
 * StageParameters, and LoadStageClassifiers collects the classifier blobs. LoadEncryptedClassifier
 * builds each blob by decrypting ClassifierPartCount numbered part files and joining them in part
 * order. Any failure propagates out of LoadClassifiers, so a partial list is never returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

internal interface IClassifierSource
{
    IReadOnlyList<ClassifierModel> LoadClassifiers();
}

internal sealed class ClassifierLoader : IClassifierSource
{
    internal const string PrimaryTag = "kQ";
    internal const string SecondaryTag = "L6";

    /// <summary>
    /// This is the number of part files joined into each classifier, suffixed 0 up to this value
    /// minus one; it is read on every load.
    /// </summary>
    internal static int ClassifierPartCount = 3;

    private static readonly string ClassifiersDirectory = Path.Combine(DetectionSettings.AppDirectory, "cls");

    private const string StageParamsFileName = "stageparams.txt"; // name of the stage parameters file
    private const string EncryptedFilePattern = "*.enc"; // search pattern of the encrypted classifier files

    public IReadOnlyList<ClassifierModel> LoadClassifiers()
    {
        // Sorting fixes the order of the returned models, since GetDirectories guarantees no
        // order.
        var dirs = Directory.GetDirectories(ClassifiersDirectory).OrderBy(filename => filename).ToArray();
        var result = new List<ClassifierModel>();
        foreach (var dir in dirs)
        {
            var stageParams = ParseStageParameters(Path.Combine(dir, StageParamsFileName));
            var classifiers = LoadStageClassifiers(dir);
            var name = Path.GetFileName(dir);
            result.Add(new ClassifierModel(stageParams, classifiers, name));
        }

        return result;
    }

    private static IReadOnlyList<byte[]> LoadStageClassifiers(string directory)
    {
        try
        {
            // Only files whose character just before ".enc" is '0' are kept, because the
            // five-character pattern length lands on that index: for "stage0.enc" (length 10),
            // index 5 is '0'. Each kept file names the first part of one classifier, and ToList
            // forces the loading to run inside this try.
            var result = Directory.GetFiles(directory, EncryptedFilePattern).Where(file => (file[file.Length - EncryptedFilePattern.Length] == '0')).Select(LoadEncryptedClassifier).ToList();
            // An empty result is turned into an exception here so that the catch below logs it
            // like any other load error before rethrowing.
            if (result.Count <= 0)
            {
                throw new FileNotFoundException(string.Format("HardHatDetection: No classifiers found at path {0}", directory));
            }

            return result;
        }
        catch (Exception ex)
        {
            AppLogger.GetLogger()?.LogException(ex, string.Format("HardHatDetection: Loading classifier stage error from {0}", directory));
            throw;
        }
    }

    private static StageParameters ParseStageParameters(string path)
    {
        var params_Txt = File.ReadAllLines(path);
        // At least five lines are needed and any after the fifth are ignored; a line without '='
        // makes the [1] index throw IndexOutOfRangeException rather than FileFormatException.
        if (params_Txt.Length < 5)
        {
            throw new FileFormatException(string.Format("HardHatDetection: Stage parameters file format is incorrect: {0}", path));
        }

        // Values map by position: line one becomes ScaleFactor, line two ScoreThreshold, lines
        // three and four WindowSize, and line five UseIntegralImage. AllowDecimalPoint alone
        // rejects signs, spaces and exponents, so "0.5" parses but "-0.5" fails.
        var defaultAdaBoostThresholdResult = double.TryParse(params_Txt[0].Split('=')[1], System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var defaultAdaBoostThreshold); // index 1 = value taken after '='
        var defaultDecisionTreeThresholdResult = double.TryParse(params_Txt[1].Split('=')[1], System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out var defaultDecisionTreeThreshold);
        var widthResult = int.TryParse(params_Txt[2].Split('=')[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var width);
        var heightResult = int.TryParse(params_Txt[3].Split('=')[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var height);
        var needEqualizeResult = bool.TryParse(params_Txt[4].Split('=')[1], out var needEqualize);
        if (!(defaultDecisionTreeThresholdResult && defaultAdaBoostThresholdResult && widthResult && heightResult && needEqualizeResult))
        {
            throw new FileFormatException(string.Format("HardHatDetection: Stage parameters file data is incorrect: {0}", path));
        }

        var size = new Size(width, height);
        return new StageParameters(defaultAdaBoostThreshold, defaultDecisionTreeThreshold, size, needEqualize);
    }

    private static byte[] LoadEncryptedClassifier(string path)
    {
        var file_enc = new FileInfo(path);

        var stageMemStream = new MemoryStream();
        for (var i = 0; i < ClassifierPartCount; i++)
        {
            // Part paths drop the extension and the one character before it, then append the
            // index, so "stage0.enc" yields "stage0.enc", "stage1.enc" and "stage2.enc". A missing
            // part throws here, outside the inner try, and is logged by LoadStageClassifiers.
            using (var fs_enc_stream = new FileStream(file_enc.FullName.Substring(0, file_enc.FullName.Length - file_enc.Extension.Length - 1) + i + file_enc.Extension, FileMode.Open, FileAccess.Read))
            {
                // A part that fails to decrypt is logged and the error is rethrown to the caller.
                try
                {
                    var b = StreamDecryptor.Decrypt(fs_enc_stream);
                    stageMemStream.Write(b, 0, b.Length);
                }
                catch (Exception ex)
                {
                    AppLogger.GetLogger()?.LogException(ex, "hgfeqkjpvmekv9301ml");
                    throw;
                }
            }
        }

        return stageMemStream.ToArray();
    }
}

internal sealed class StageParameters
{
    internal const string MarkerOne = "rF";
    internal const string MarkerTwo = "Nf";

    private readonly double _scaleFactor;
    private readonly double _scoreThreshold;
    private readonly Size _windowSize;
    private readonly bool _useIntegralImage;

    public double ScaleFactor => _scaleFactor;

    public double ScoreThreshold => _scoreThreshold;

    public Size WindowSize => _windowSize;

    public bool UseIntegralImage => _useIntegralImage;

    public StageParameters(double scaleFactor, double scoreThreshold, Size windowSize, bool useIntegralImage)
    {
        _scaleFactor = scaleFactor;
        _scoreThreshold = scoreThreshold;
        _windowSize = windowSize;
        _useIntegralImage = useIntegralImage;
    }
}
