/*
 * Wraps ConvenientAlgorithmParameters as a group of editable settings. Fetch copies a parameters
 * object into the settings, and GetSnapshot builds a new parameters object from their current
 * values. Five values are registered settings in the array built by the constructor. MatrixesCount
 * and ConvenientPlateSize are plain properties outside that array, so they move only through
 * Fetch, GetSnapshot or direct assignment. One PlateSizeMode setting serves both plate sizes. The
 * nested Metadata class takes every registered setting's name and default from
 * ConvenientAlgorithmParameters.Defaults.
 */
using Dalledor.Setup.Settings;
using Recar2.Algorithms;

namespace Recar2.Internal
{
    internal sealed class ConvenientAlgorithmSettings : AlgorithmSettingsBase<ConvenientAlgorithmParameters>
    {
        public ISetting<Dalledor.IPL.Primitives.AreaF> Roi
        {
            get;
        }

        public IRestrictedSetting<PlateSizeMode> PlateSizeMode
        {
            get;
        }

        public ISetting<Dalledor.Primitives.SizeD> RealZone1
        {
            get;
        }

        public ISetting<Dalledor.Primitives.SizeD> RealZone2
        {
            get;
        }

        /// <summary>
        /// This value has no setting object and no metadata, so it keeps default(Size) until Fetch
        /// or a caller assigns it.
        /// </summary>
        public Dalledor.Primitives.Size ConvenientPlateSize { get; set; }

        public IRestrictedSetting<bool> IsProcessAllMatrixes
        {
            get;
        }

        /// <summary>
        /// Like ConvenientPlateSize, this count is not part of Settings and only round-trips
        /// through Fetch and GetSnapshot.
        /// </summary>
        public int MatrixesCount { get; set; }

        public override void Fetch(ConvenientAlgorithmParameters parameters)
        {
            IsProcessAllMatrixes.Value = parameters.IsProcessAllMatrixes;
            MatrixesCount = parameters.MatrixesCount;
            Roi.Value = parameters.Roi;
            // Only RealPlateSize1's mode is read. RealPlateSize2's mode is discarded, and the next
            // GetSnapshot gives it this same mode.
            PlateSizeMode.Value = parameters.RealPlateSize1.Mode;
            // Only the Size of each Position is kept, so the rectangle's location is lost here.
            RealZone1.Value = parameters.RealPlateSize1.Position.Size;
            RealZone2.Value = parameters.RealPlateSize2.Position.Size;
            ConvenientPlateSize = parameters.ConvenientPlateSize;
        }
        
        public ConvenientAlgorithmSettings()
        {
            // The array length must equal the number of slots filled below. A new registered
            // setting needs both a larger array and a new slot.
            var settings = new IGeneralSetting[5];
            settings[0] = PlateSizeMode = new EnumSetting<PlateSizeMode>(Metadata.PlateSizeMode);
            settings[1] = RealZone1 = new Setting<Dalledor.Primitives.SizeD>(Metadata.RealZone1);
            settings[2] = RealZone2 = new Setting<Dalledor.Primitives.SizeD>(Metadata.RealZone2);
            settings[3] = Roi = new Setting<Dalledor.IPL.Primitives.AreaF>(Metadata.Roi);
            settings[4] = IsProcessAllMatrixes = new BooleanSetting(Metadata.IsProcessAllMatrixes);
            // Settings exposes exactly these five objects, in this order.
            Settings = settings;
        }

        public override ConvenientAlgorithmParameters GetSnapshot()
        {
            var matrixesCount = MatrixesCount;
            var isProcessAllMatrixes = IsProcessAllMatrixes.Value;
            var roi = Roi.Value;
            // The rectangle is rebuilt at PointD.Empty, so a fetched Position offset such as (3,
            // 4) comes back as (0, 0). Only the size survives the round trip.
            var realPlateSize1 = new PlateSize(PlateSizeMode.Value, new Dalledor.Primitives.RectangleD(Dalledor.Primitives.PointD.Empty, RealZone1.Value));
            var realPlateSize2 =new PlateSize(PlateSizeMode.Value, new Dalledor.Primitives.RectangleD(Dalledor.Primitives.PointD.Empty, RealZone2.Value));
            return new ConvenientAlgorithmParameters(matrixesCount, isProcessAllMatrixes, roi, ConvenientPlateSize, realPlateSize1, realPlateSize2);
        }

        /// <summary>
        /// Holds the name and default value for each registered setting. The static constructor
        /// fills it before its first use, which happens in the instance constructor.
        /// </summary>
        private static class Metadata
        {
            public static SettingMetadata<Dalledor.IPL.Primitives.AreaF> Roi
            {
                get;
            }

            public static RestrictedSettingMetadata<PlateSizeMode> PlateSizeMode
            {
                get;
            }

            public static RestrictedSettingMetadata<bool> IsProcessAllMatrixes
            {
                get;
            }

            public static SettingMetadata<Dalledor.Primitives.SizeD> RealZone1
            {
                get;
            }

            public static SettingMetadata<Dalledor.Primitives.SizeD> RealZone2
            {
                get;
            }

            static Metadata()
            {
                Roi = new SettingMetadata<Dalledor.IPL.Primitives.AreaF>
                {
                    Name = "Roi",
                    DefaultValue = ConvenientAlgorithmParameters.Defaults.Roi
                };

                // The shared mode defaults to the mode of the default RealPlateSize1.
                PlateSizeMode = new RestrictedSettingMetadata<PlateSizeMode>
                {
                    Name = "PlateSizeMode",
                    DefaultValue = ConvenientAlgorithmParameters.Defaults.RealPlateSize1.Mode
                };

                IsProcessAllMatrixes = new RestrictedSettingMetadata<bool>
                {
                    Name = "IsProcessAllMatrixes",
                    DefaultValue = ConvenientAlgorithmParameters.Defaults.IsProcessAllMatrixes
                };

                RealZone1 = new SettingMetadata<Dalledor.Primitives.SizeD>
                {
                    Name = "RealZone1",
                    DefaultValue = ConvenientAlgorithmParameters.Defaults.RealPlateSize1.Position.Size
                };

                RealZone2 = new SettingMetadata<Dalledor.Primitives.SizeD>
                {
                    Name = "RealZone2",
                    DefaultValue = ConvenientAlgorithmParameters.Defaults.RealPlateSize2.Position.Size
                };
            }
        }
    }
}
