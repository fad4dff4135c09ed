using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalledor.AppServices;
using Dalledor.Storage;
using Recar2.Algorithms;
using Xunit;

namespace Backend.Tests.Recar2Engine
{
    public class PlateSimilarityTests
    {
        private sealed class PlateList : IKnownPlatesListProvider
        {
            public PlateList(params string[] plates)
            {
                KnownPlates = plates.Select(p => new KnownPlate(p)).ToList();
            }

            public IReadOnlyList<KnownPlate> KnownPlates { get; }
        }

        private static KnownPlatesAlgorithm Algorithm(double minSimilarity, int maxShift, params string[] plates)
        {
            var configuration = new KnownPlatesAlgorithmConfiguration { Parameters = new KnownPlatesAlgorithmParameters(minSimilarity, maxShift) };
            return new KnownPlatesAlgorithmFactory(configuration, new PlateList(plates)).CreateAlgorithm();
        }

        [Fact]
        public void Characters_are_compared_position_by_position_and_look_alikes_count_by_the_table()
        {
            Assert.Equal(1.0, PlateComparer.CalcSimilarity("A123BC77", "A123BC77", 0));
            Assert.Equal(0.75, PlateComparer.CalcSimilarity("A123BC77", "A123XY77", 0), 6);
            // Latin A/B/C and their Cyrillic twins are one glyph; the digit 0 only looks like the letter O.
            Assert.Equal(1.0, PlateComparer.CalcSimilarity("A123BC77", "А123ВС77", 0));
            Assert.Equal((7 + 0.9) / 8, PlateComparer.CalcSimilarity("O123BC77", "0123BC77", 0), 6);
        }

        [Fact]
        public void A_shift_lets_a_plate_with_a_lost_character_match_and_the_normalization_picks_the_length()
        {
            Assert.True(PlateComparer.CalcSimilarity("A123BC", "123BC", 0) < 0.5);
            Assert.Equal(5.0 / 6, PlateComparer.CalcSimilarity("A123BC", "123BC", 1), 6);
            Assert.Equal(1.0, PlateComparer.CalcSimilarity("A123BC", "123BC", 1, PlateComparer.NormalizeMode.Second), 6);
            Assert.Equal(5.0 / 6, PlateComparer.CalcSimilarity("123BC", "A123BC", 1, PlateComparer.NormalizeMode.Second), 6);
        }

        [Fact]
        public void Lookup_returns_the_most_similar_known_plate_strictly_above_the_threshold()
        {
            var algorithm = Algorithm(0.7, 1, "B555OP77", "A123BX77", "A123BC77");

            Assert.Equal("A123BC77", algorithm.Lookup("A123BC77").Plate);
            Assert.Equal("A123BC77", algorithm.Lookup("A123BC7").Plate);
            Assert.Null(algorithm.Lookup("K999KK99"));
            // 6 of 8 is 0.75: not above a threshold of 0.75.
            Assert.Null(Algorithm(0.75, 0, "A123XY77").Lookup("A123BC77"));
            Assert.Null(Algorithm(0.7, 0).Lookup("A123BC77"));
        }

        [Fact]
        public void Similarity_of_recognized_plates_and_of_undefined_ones()
        {
            var algorithm = Algorithm(0.75, 0);
            var plate = new Plate("A123BC77", "ru", null);

            Assert.True(algorithm.IsSimilarity(plate, new Plate("A123XY77", "ru", null)));
            Assert.False(algorithm.IsSimilarity(plate, new Plate("A12XYZ77", "ru", null)));
            Assert.True(algorithm.IsSimilarity(Plate.Undefined, new Plate(" ", null, null)));
            Assert.False(algorithm.IsSimilarity(plate, Plate.Undefined));
        }

        [Fact]
        public void A_variant_with_more_recognized_symbols_is_better_whatever_the_estimates()
        {
            var box = Dalledor.Primitives.Rectangle.Empty;
            var more = new SRVariant(PlateStencil.Undefined, 0, box, new[] { new Symbol("A", 0, box, 0.5), new Symbol("1", 1, box, 0.5) }, new VariantEstimate(0.5, 1));
            var fewer = new SRVariant(PlateStencil.Undefined, 0, box, new[] { new Symbol("A", 0, box, 1), Symbol.CreateUnrecognized(1, box) }, new VariantEstimate(1, 1));

            Assert.True(more.IsBetterThan(fewer));
            Assert.False(fewer.IsBetterThan(more));
        }

        [Fact]
        public void Parameters_are_saved_and_a_missing_one_loads_as_its_default()
        {
            var configuration = new KnownPlatesAlgorithmConfiguration { Parameters = new KnownPlatesAlgorithmParameters(0.9, 2) };
            var stream = new MemoryStream();
            XmlDataFormat.SerializeTo(stream, configuration.Save);

            var loaded = new KnownPlatesAlgorithmConfiguration();
            stream.Position = 0;
            XmlDataFormat.DeserializeFrom(stream, reader => { loaded.Load(reader); return 0; });
            Assert.Equal(0.9, loaded.Parameters.MinSimilarity);
            Assert.Equal(2, loaded.Parameters.MaxShift);

            var partial = new XmlObjectStorage(new System.Xml.Linq.XElement("KnownPlatesAlgorithm"));
            partial.WriteParameter("MaxShift", 3);
            var fromPartial = KnownPlatesAlgorithmParameters.Serializer.Load(partial);
            Assert.Equal(KnownPlatesAlgorithmParameters.Defaults.MinSimilarity, fromPartial.MinSimilarity);
            Assert.Equal(3, fromPartial.MaxShift);
        }

        [Fact]
        public void A_tablet_channel_s_missing_parameters_load_as_the_tablet_defaults()
        {
            var configuration = new Recar2.Core.ProcessUnitConfiguration(VideoChannelMode.Tablet);
            var storage = new XmlObjectStorage(new System.Xml.Linq.XElement("Channel"));
            storage.BeginChildObject("ProcessUnit");
            storage.BeginChildObject("Decision");
            configuration.Load(storage);

            Assert.Equal(Recar2.Core.MotionDetectMethod.ExternalPlugin, configuration.Parameters.MotionDetectMethod);
            Assert.Equal(1, configuration.CompositeConfiguration.DecisionPhaseConfiguration.Parameters.MinDecisionFrames);
        }
    }
}
