using System;
using System.Windows;
using GUISDK;

namespace Gardalor.Config
{
    /// <summary>A motion-detection zone of a channel: its cells (1: watched), and the smallest object it reports (fractions of the frame).</summary>
    [Serializable]
    public class MDZoneDef
    {
        public MDZoneDef()
        {
            ZoneId = Guid.NewGuid();
            Map = new byte[ZoneBase.DefaultHeight, ZoneBase.DefaultWidth];
            for (int y = 0; y < ZoneBase.DefaultHeight; y++)
                for (int x = 0; x < ZoneBase.DefaultWidth; x++)
                    Map[y, x] = 1;
            MinObjWidth = 0.05f;
            MinObjHeight = 0.05f;
        }

        /// <summary>A new zone with the given id.</summary>
        public MDZoneDef(Guid zoneId)
            : this()
        {
            ZoneId = zoneId;
        }

        public Guid ZoneId { get; set; }

        public string Name { get; set; }

        /// <summary>[row, column]; 1 where the zone watches.</summary>
        public byte[,] Map { get; set; }

        public int MapWidth
        {
            get { return Map == null ? 0 : Map.GetLength(1); }
        }

        public int MapHeight
        {
            get { return Map == null ? 0 : Map.GetLength(0); }
        }

        public float MinObjWidth { get; set; }

        public float MinObjHeight { get; set; }

        /// <summary>A zone with the drawn zone's id, name and cells.</summary>
        public static MDZoneDef CreateFromZoneBase(ZoneBase zoneBase)
        {
            return new MDZoneDef { ZoneId = zoneBase.Id, Name = zoneBase.Name, Map = (byte[,])zoneBase.Map.Clone() };
        }
    }

    /// <summary>How the motion detector of a channel is set: the simple settings, the advanced ones, or all.</summary>
    public enum MdConfigModes
    {
        Normal,
        Advance,
        All
    }

    /// <summary>The face detector of a channel: off, normal or advanced.</summary>
    public enum FdModes
    {
        No,
        Normal,
        Advanced
    }

    /// <summary>The editions of the system that the configurator tells apart.</summary>
    public enum SystemEditions
    {
        Undefined,
        Business,
        Enterprise,
        XPro,
        XProWithNoHistory,
        GardalorViewer,
        MultiChannelCameraV1
    }

    /// <summary>A layer of the archive's thinning: from which age the archive keeps only RequiredFps frames a second.</summary>
    public interface IArchiveLayerThinningSettings
    {
        bool? LayerEnabled { get; set; }

        double? NullableMaxDeepnessInDays { get; set; }

        double? NullableRequiredFps { get; set; }

        event Action SettingsChanged;
    }
}

namespace Gardalor.Analysis
{
    /// <summary>
    /// The perspective of a camera for the analytics: two points of the frame (X, Y) with the height of a person standing
    /// there (H), all as fractions of the frame; the channel's analysts get it as their environment's perspective.
    /// </summary>
    [Serializable]
    public class PerspectiveInitialiseSettings : BasePerspectiveInitialiseSettings
    {
        /// <summary>The two points and heights on a canvas of the size.</summary>
        public void GetScreenCoords(Size size, out Point firstPoint, out double firstHeight, out Point secondPoint, out double secondHeight)
        {
            firstPoint = new Point(X1 * size.Width, Y1 * size.Height);
            firstHeight = H1 * size.Height;
            secondPoint = new Point(X2 * size.Width, Y2 * size.Height);
            secondHeight = H2 * size.Height;
        }

        /// <summary>Takes the two points and heights drawn on a canvas of the size.</summary>
        public override void SetSettings(Size size, Point firstPoint, double firstHeight, Point secondPoint, double secondHeight)
        {
            if (size.Width <= 0 || size.Height <= 0)
                return;
            X1 = firstPoint.X / size.Width;
            Y1 = firstPoint.Y / size.Height;
            H1 = firstHeight / size.Height;
            X2 = secondPoint.X / size.Width;
            Y2 = secondPoint.Y / size.Height;
            H2 = secondHeight / size.Height;
        }
    }
}

namespace Gardalor.Analysis.SoundAnalysis
{
    /// <summary>The sound detector of a channel: the level (0..1 of the full scale) above which it reports sound.</summary>
    [Serializable]
    public class SoundDetectorParameters
    {
        public SoundDetectorParameters()
        {
            DetectionLevel = 0.5;
        }

        public double DetectionLevel { get; set; }

        public SoundDetectorParameters Copy()
        {
            return (SoundDetectorParameters)MemberwiseClone();
        }
    }
}

namespace Gardalor.DecodingProviding
{
    /// <summary>What a decoder is told besides the frames (none by default).</summary>
    [Serializable]
    public class AdditionalDecodingInfo
    {
        public static readonly AdditionalDecodingInfo Empty = new AdditionalDecodingInfo();
    }
}
