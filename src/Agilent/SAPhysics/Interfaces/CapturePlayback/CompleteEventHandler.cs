/*
 * Callback signature for completion notifications; outputs carries the untyped event data.
 */
namespace Agilent.SAPhysics.CapturePlayback
{
    public delegate void CompleteEventHandler(object sender, object outputs);
}
