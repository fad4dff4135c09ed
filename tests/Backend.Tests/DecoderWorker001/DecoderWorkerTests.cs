using System;
using Xunit;

namespace Backend.Tests.DecoderWorker001
{
    public class DecoderWorkerTests
    {
        private static readonly byte[] Jpeg = DecoderWorker.RedBlueJpeg();

        private static void AssertRedBlueFrame(byte[] frame)
        {
            Assert.Equal(32, BitConverter.ToInt32(frame, 0));
            Assert.Equal(16, BitConverter.ToInt32(frame, 4));
            Assert.Equal(8 + 32 * 16 * 3 / 2, frame.Length);
            const int y = 8, u = y + 32 * 16, v = u + 16 * 8;
            // Y, U, V of red (76, 85, 255) on the left and of blue (29, 255, 107) on the right.
            Assert.InRange(frame[y + 2], 72, 80);
            Assert.InRange(frame[y + 29], 25, 33);
            Assert.InRange(frame[u + 2], 81, 89);
            Assert.InRange(frame[u + 13], 250, 255);
            Assert.InRange(frame[v + 2], 250, 255);
            Assert.InRange(frame[v + 13], 103, 111);
        }

        [Fact]
        public void SessionDecodesJpegUntilRemovedAndProcessClosesOnCommand()
        {
            using (var worker = new DecoderWorker())
            {
                using (var output = worker.StartSession())
                {
                    AssertRedBlueFrame(worker.Decode(output, Jpeg));

                    worker.Send(DecoderWorker.RemoveSession, worker.SessionId);
                    // The listener takes the next command only once the session is gone.
                    worker.Send(DecoderWorker.RemoveSession, Guid.NewGuid());
                    Assert.False(DecoderWorker.OutputExists(worker.SessionId));
                }

                // The same id starts a new session at once.
                using (var output = worker.StartSession())
                {
                    AssertRedBlueFrame(worker.Decode(output, Jpeg));
                }

                worker.Send(DecoderWorker.CloseProcess, Guid.Empty);
                Assert.Equal(0, worker.WaitForExit());
            }
        }

        [Fact]
        public void Jpeg444IsDecodedToYuv420ThatFitsTheOutput()
        {
            using (var worker = new DecoderWorker())
            using (var output = worker.StartSession())
            {
                byte[] frame = worker.Decode(output, DecoderWorker.GreyJpeg444(1280, 720));
                Assert.Equal(1280, BitConverter.ToInt32(frame, 0));
                Assert.Equal(720, BitConverter.ToInt32(frame, 4));
                Assert.Equal(8 + 1280 * 720 * 3 / 2, frame.Length);
                Assert.InRange(frame[8 + 1280 * 360], 126, 130);
                worker.Send(DecoderWorker.CloseProcess, Guid.Empty);
                Assert.Equal(0, worker.WaitForExit());
            }
        }

        [Fact]
        public void WorkerWithoutItsCommandPoolEndsWithMinusOne()
        {
            using (var worker = new DecoderWorker(makePool: false))
            {
                Assert.Equal(255, worker.WaitForExit() & 0xFF);
            }
        }

        [Fact]
        public void FrameThatIsNotJpegIsSkippedAndSessionGoesOn()
        {
            using (var worker = new DecoderWorker())
            using (var output = worker.StartSession())
            {
                worker.SendFrame(new byte[] { 1, 2, 3, 4 });
                AssertRedBlueFrame(worker.Decode(output, Jpeg));
                Assert.Throws<TimeoutException>(() => output.ReadBytes(out byte[] frame, 500));
                worker.Send(DecoderWorker.CloseProcess, Guid.Empty);
                Assert.Equal(0, worker.WaitForExit());
            }
        }

        [Fact]
        public void BadCommandsAreLoggedAndTheListenerGoesOn()
        {
            var withoutInput = Guid.NewGuid();
            using (var worker = new DecoderWorker())
            {
                worker.SendRaw(new byte[] { 0, 0, 0, 0, 1, 2 });                   // cut short
                worker.Send(DecoderWorker.AddSession, withoutInput);              // its input buffer does not exist
                using (var output = worker.StartSession())
                {
                    worker.Send(DecoderWorker.AddSession, worker.SessionId);      // the id runs already
                    AssertRedBlueFrame(worker.Decode(output, Jpeg));
                }
                Assert.False(DecoderWorker.OutputExists(withoutInput));
                worker.Send(DecoderWorker.CloseProcess, Guid.Empty);
                Assert.Equal(0, worker.WaitForExit());
            }
        }
    }
}
