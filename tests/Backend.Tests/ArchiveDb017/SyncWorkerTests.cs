using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Gardalor.NewArchive;
using Xunit;

namespace Backend.Tests.ArchiveDb017
{
    public class SyncWorkerTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void StepWritesEachPartOfTheQueuedRangesAndFiltersByTheLastRangeDone()
        {
            var monitoring = new RangeQueue();
            monitoring.Enqueue(new Range(T0, T0.AddMinutes(1)));
            monitoring.Enqueue(new Range(T0.AddMinutes(5), T0.AddMinutes(6)));
            var receiver = new Receiver(partsPerRange: 2);
            var writer = new Writer();
            var sessions = new Sessions();
            using (var worker = new ExternalArchiveSyncWorker(Guid.NewGuid(), monitoring, new ArchiveInfo(), writer, receiver, sessions))
            {
                worker.IsSyncEnabled = true;
                Assert.True(SpinWait.SpinUntil(() => writer.Batches == 4 && sessions.Filter == T0.AddMinutes(6), 10000));
            }
            Assert.Equal(0.25, sessions.Interval);
            Assert.Equal(new[] { T0, T0, T0.AddMinutes(5), T0.AddMinutes(5) }, receiver.Asked.ToArray());
        }

        [Fact]
        public void NothingIsSyncedWhileSyncIsOffOrTheCleanupFails()
        {
            var monitoring = new RangeQueue();
            monitoring.Enqueue(new Range(T0, T0.AddMinutes(1)));
            var receiver = new Receiver(partsPerRange: 1) { CleanupOk = false };
            var writer = new Writer();
            using (var worker = new ExternalArchiveSyncWorker(Guid.NewGuid(), monitoring, new ArchiveInfo(), writer, receiver, new Sessions()))
            {
                Thread.Sleep(1000);
                Assert.Equal(0, receiver.Cleanups);
                worker.IsSyncEnabled = true;
                Assert.True(SpinWait.SpinUntil(() => receiver.Cleanups >= 2, 10000));
            }
            Assert.Equal(0, writer.Batches);
            Assert.Empty(receiver.Asked);
        }

        [Fact]
        public void ConstructorRefusesAMissingPart()
        {
            Assert.Throws<ArgumentNullException>(() => new ExternalArchiveSyncWorker(Guid.NewGuid(), new RangeQueue(), new ArchiveInfo(), new Writer(), null, new Sessions()));
        }

        private class Range : ITimeRange
        {
            public Range(DateTime start, DateTime end) { StartTime = start; EndTime = end; }
            public DateTime StartTime { get; }
            public DateTime EndTime { get; }
        }

        private class RangeQueue : IPendingItemQueue
        {
            private readonly ConcurrentQueue<ITimeRange> _items = new ConcurrentQueue<ITimeRange>();
            public bool TryDequeue(out ITimeRange item) => _items.TryDequeue(out item);
            public void Enqueue(ITimeRange item) => _items.Enqueue(item);
        }

        private class Receiver : IExternalArchiveFramesReceiver
        {
            private readonly int _partsPerRange;
            private int _part;
            public Receiver(int partsPerRange) { _partsPerRange = partsPerRange; }
            public bool CleanupOk = true;
            public int Cleanups;
            public readonly List<DateTime> Asked = new List<DateTime>();
            public double GetSyncFrameSplitSize() => 0.25;
            public double GetSyncOperationTimeOut() => 1000;
            public bool Cleanup(Guid uuid) { Interlocked.Increment(ref Cleanups); return CleanupOk; }
            public bool TryReceiveFrames(Guid uuid, ITimeRange range, out List<ValueWithTime<ArchiveFile>> files,
                out List<FileLinks> fileLinks, out ArchiveIndex index, out bool rangeDone)
            {
                lock (Asked) Asked.Add(range.StartTime);
                files = new List<ValueWithTime<ArchiveFile>> { new ValueWithTime<ArchiveFile>() };
                fileLinks = new List<FileLinks>();
                index = new ArchiveIndex();
                rangeDone = ++_part % _partsPerRange == 0;
                return true;
            }
        }

        private class Writer : IArchiveWriter
        {
            public int Batches;
            public void RegisterFile(ArchiveFile file) { }
            public void UnregisterFile(ArchiveFile file) { }
            public bool TerminateAndWait(int waitMs) => true;
            public bool TrySaveArchiveIndex(ArchiveIndex index, FileLinks[] fileLinkses) => true;
            public bool TryGetCursor(ArchiveMark mark, out ArchiveCursor cursor) { cursor = null; return false; }
            public void Flush() { }
            public void FlushFiles(List<ValueWithTime<ArchiveFile>> files, List<FileLinks> links, ArchiveIndex index) => Interlocked.Increment(ref Batches);
        }

        private class Sessions : IWriteSessionFactory, IWriteSessionScope, IDateFilterReader
        {
            public double Interval;
            public DateTime? Filter;
            public bool IsCancellationRequested => false;
            public IWriteSessionScope CreateWriteSession(double interval) { Interval = interval; return this; }
            public IDateFilterReader OpenWriter(int index, double interval) => this;
            public void SetDateFilter(DateTime? date) => Filter = date;
            public void Dispose() { }
        }
    }
}
