/*
 * Contract for adding and removing completion handlers, each paired with a Guid.
 */
using System;

namespace Agilent.SAPhysics.CapturePlayback
{
    public interface ICapturePlaybackEventsAlgorithm
    {
        void AddCompleteEventHandler(CompleteEventHandler d, Guid guid);
        void RemoveCompleteEventHandler(CompleteEventHandler d, Guid guid);
    }
}
