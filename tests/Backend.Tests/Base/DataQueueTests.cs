using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Xunit;

namespace Backend.Tests.Base
{
    public class DataQueueTests
    {
        [Fact]
        public void WorkerGetsItemsInOrderAndStopsWhenTheQueueIsDisposed()
        {
            var queue = new DataQueue<string>(100);
            var received = new List<string>();
            var worker = new Thread(() =>
            {
                var handle = queue.GetWaitHandle();
                while (!queue.IsDisposed)
                {
                    handle.WaitOne(1000);
                    string item;
                    while ((item = queue.Dequeue()) != null)
                        received.Add(item);
                }
            });
            worker.Start();
            for (int i = 0; i < 50; i++)
                queue.Enqueue("item" + i);
            SpinWait.SpinUntil(() => !queue.HasData, 5000);
            queue.Dispose();

            Assert.True(worker.Join(5000));
            Assert.Equal(50, received.Count);
            for (int i = 0; i < 50; i++)
                Assert.Equal("item" + i, received[i]);
        }

        [Fact]
        public void OverflowDropsAndDisposesTheOldestItems()
        {
            var queue = new DataQueue<Item>(2);
            var items = new[] { new Item(), new Item(), new Item() };
            foreach (var item in items)
                queue.Enqueue(item);

            Assert.True(items[0].Disposed);
            Assert.Same(items[1], queue.Dequeue());
            Assert.Same(items[2], queue.Dequeue());
            Assert.Null(queue.Dequeue());
        }

        [Fact]
        public void FixedCapacityAndDenySizeRefuseNewItems()
        {
            var fixedQueue = new DataQueue<Item>(1, isCapacityFixed: true);
            var first = new Item();
            var second = new Item();
            fixedQueue.Enqueue(first);
            fixedQueue.Enqueue(second);
            Assert.True(second.Disposed);
            Assert.Same(first, fixedQueue.Dequeue());

            var denying = new DataQueue<int>(10, 2, "group");
            denying.Enqueue(1);
            denying.Enqueue(2);
            denying.Enqueue(3);
            Assert.Equal(new List<int> { 1, 2 }, denying.DequeueAll());
        }

        [Fact]
        public void DisposedQueueTakesNothingAndWakesTimedReaders()
        {
            var queue = new DataQueue<Item>(5);
            queue.Dispose();
            var late = new Item();
            queue.Enqueue(late);

            Assert.True(late.Disposed);
            Assert.Null(queue.Dequeue(10000));
        }

        [Fact]
        public void NotifyOnlyWhenEmptyCallsTheHandlerForTheFirstItemOnly()
        {
            var queue = new DataQueue<int>(10);
            int calls = 0;
            queue.SetNotifyData(null, state => calls++, true);
            queue.Enqueue(1);
            queue.Enqueue(2);
            Assert.Equal(1, calls);
        }

        private class Item : IDisposable
        {
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
            }
        }
    }
}
