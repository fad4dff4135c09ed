using System;
using System.IO;
using System.Text;
using SolveTro;
using Xunit;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>How MainParser cuts the server's multipart stream into frames.</summary>
    public class MjpegParserTests
    {
        [Fact]
        public void MjpegStreamGivesEachJpegWithItsHeadersThenNullAtTheEnd()
        {
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();
            var jpegs = new[] { StreamParts.Jpeg(5000, 1), StreamParts.Jpeg(70000, 2), StreamParts.Jpeg(120, 3) };
            var body = new StreamParts()
                .Part("image/jpeg", jpegs[0], first)
                .Part("image/jpeg", jpegs[1], second)
                .Part("image/jpeg", jpegs[2], first)
                .ToArray();
            var parser = new MainParser(new MemoryStream(body));

            Assert.Equal(jpegs[0], parser.GetNextData());
            Assert.Equal("image/jpeg", parser.ContentType);
            Assert.Equal(first.ToString(), parser.QueryId);
            Assert.Equal(jpegs[1], parser.GetNextData());
            Assert.Equal(second.ToString(), parser.QueryId);
            Assert.Equal(jpegs[2], parser.GetNextData());
            Assert.Null(parser.GetNextData());
        }

        [Fact]
        public void TheCallersBufferAndSizeGrowToTakeThePortion()
        {
            var buffer = new byte[16];
            int size = buffer.Length;
            new GeneralParser(new MemoryStream()).CheckAndResize(ref buffer, ref size, 10, 100);
            Assert.Equal(116, size);
            Assert.Equal(116, buffer.Length);
        }

        [Fact]
        public void HeadersAreReadWhenTheStreamTricklesInAndDataLenAlsoGivesTheLength()
        {
            var query = Guid.NewGuid();
            var jpeg = StreamParts.Jpeg(900, 4);
            var other = StreamParts.Jpeg(300, 5);
            var body = new StreamParts()
                .Part("image/jpeg", jpeg, query, textTime: "05.03.2024 10:11:12")
                .Part("image/jpeg", other, query, lengthHeader: "DataLen")
                .ToArray();
            var parser = new MainParser(new TrickleStream(body, 3));

            Assert.Equal(jpeg, parser.GetNextData());
            Assert.Equal(900, parser.ContentLength);
            Assert.Equal("05.03.2024 10:11:12", parser.TimeStamp);
            Assert.Equal(other, parser.GetNextData());
        }

        [Fact]
        public void FrameLargerThanTheBufferArrivesWhole()
        {
            var big = StreamParts.Jpeg(700 * 1024, 6);
            var small = StreamParts.Jpeg(200, 7);
            var body = new StreamParts().Part("image/jpeg", small, Guid.Empty).Part("image/jpeg", big, Guid.Empty).ToArray();
            var parser = new MainParser(new TrickleStream(body, 40000));

            Assert.Equal(small, parser.GetNextData());
            Assert.Equal(big, parser.GetNextData());
        }

        [Fact]
        public void StreamThatEndsInsideAFrameGivesNull()
        {
            var whole = new StreamParts().Part("image/jpeg", StreamParts.Jpeg(1000, 8), Guid.Empty).ToArray();
            var cut = new byte[whole.Length - 600];
            Array.Copy(whole, cut, cut.Length);

            Assert.Null(new MainParser(new MemoryStream(cut)).GetNextData());
        }

        [Fact]
        public void EmptyLineBeforeAnyLengthDoesNotEndTheHeader()
        {
            var jpeg = StreamParts.Jpeg(64, 9);
            var body = new StreamParts().Raw(Encoding.ASCII.GetBytes("\r\n\r\n")).Part("image/jpeg", jpeg, Guid.Empty).ToArray();

            Assert.Equal(jpeg, new MainParser(new MemoryStream(body)).GetNextData());
        }
    }
}
