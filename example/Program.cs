/*
 * Runs a capture playback algorithm in a second AppDomain and prints what a completion handler
 * receives for four plays. A handler from EventShim1.Create is registered under the capture's ID
 * before any Play call. Three plays follow: chunked doubles, floats in one piece, and doubles
 * through the shared memory pool. The handler is then removed, so the fourth play is expected to
 * print no handler line.
 */
using System;
using Agilent.SAPhysics.CapturePlayback;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // The instrument's algorithm (here its stand-in) lives in another AppDomain and reaches us over remoting.
            AppDomain instrument = AppDomain.CreateDomain("Instrument");
            // CapturePlaybackAlgorithm derives from MarshalByRefObject, so this returns a proxy,
            // and every later call on it crosses into the other domain.
            CapturePlaybackAlgorithm algorithm = (CapturePlaybackAlgorithm)instrument.CreateInstanceAndUnwrap(
                typeof(CapturePlaybackAlgorithm).Assembly.FullName, typeof(CapturePlaybackAlgorithm).FullName);

            Capture capture = new Capture(new int[] { 3 }, new int[] { 0 }, new double[] { 1.0 }, new bool[] { true },
                CapturePlaybackDataSourceEnum.WideBand_DIF, Guid.NewGuid(), "Example", Guid.NewGuid());

            // The handler is kept in a variable so that the same delegate can be passed to
            // RemoveCompleteEventHandler.
            CompleteEventHandler handler = EventShim1.Create(OnComplete);
            algorithm.AddCompleteEventHandler(handler, capture.CaptureID);

            Console.WriteLine("Playing doubles 1 2 3 4 5 6 in chunks of 4");
            // With chunk length 4, the six values go out as (6 + 4 - 1) / 4 = 2 chunks of 4 and 2
            // values. The printed line is expected to show all six values.
            algorithm.Play(capture, new double[] { 1, 2, 3, 4, 5, 6 }, 4, false);
            Console.WriteLine("Playing floats 0.5 1.5 2.5 3.5 in one piece");
            // The chunk length equals the value count, so this is one chunk. Data stays null, so
            // OnComplete prints DataFloat.
            algorithm.Play(capture, new float[] { 0.5f, 1.5f, 2.5f, 3.5f }, 4, false);
            Console.WriteLine("Playing doubles 7 8 9 10 through the shared memory pool");
            // Passing true takes the shared memory pool path, where the chunk length is not used.
            algorithm.Play(capture, new double[] { 7, 8, 9, 10 }, 4, true);

            algorithm.RemoveCompleteEventHandler(handler, capture.CaptureID);
            Console.WriteLine("Handler removed; playing doubles 11 12 once more");
            algorithm.Play(capture, new double[] { 11, 12 }, 2, false);
            Console.WriteLine("Done");

            // The algorithm instance and its registered handlers go away with the domain.
            AppDomain.Unload(instrument);
        }

        /// <summary>
        /// The outputs argument is typed object. The cast throws InvalidCastException for anything
        /// that is not a CapturePlaybackOutputs.
        /// </summary>
        private static void OnComplete(object sender, object outputs)
        {
            CapturePlaybackOutputs result = (CapturePlaybackOutputs)outputs;
            // This reads Data and DataFloat, not RemotedData. If both are null, string.Join throws
            // ArgumentNullException on DataFloat.
            string values = result.Data != null ? string.Join(" ", result.Data) : string.Join(" ", result.DataFloat);
            Console.WriteLine("  handler received: " + values);
        }
    }
}
