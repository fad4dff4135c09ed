/*
 * Archive contract: GetFragmentsAsync reports fragments through AsyncGetFragmentsResult and
 * returns a CancellationTokenSource the caller can cancel, and SetPlayParameters sets playback
 * start, direction and speed.
 */
using System;
using System.Threading;

namespace Gardalor.Archiving
{
    public interface IDeviceArchiveController
    {
        CancellationTokenSource GetFragmentsAsync(DateTime startTime, DateTime endTime, AsyncGetFragmentsResult resultCallback);

        void SetPlayParameters(DateTime startTime, bool? forward, double speed);
    }
}
