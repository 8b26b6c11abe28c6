/*
 * Runs CapturePlaybackAlgorithm in a fresh AppDomain for each test, since xUnit constructs the
 * class per test and Dispose unloads the domain. Shims made by EventShim1.Create are subscribed
 * under new capture IDs, and OnComplete records what they hand on in m_Received. The tests expect
 * several things. Chunked values should arrive as one call with the whole array in Data or
 * DataFloat. Pool-delivered values should arrive the same way. Each shim index should keep its own
 * buffer, and two threads should get one call per result. Same-domain outputs should pass through
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Agilent.SAPhysics.CapturePlayback;
using Xunit;

namespace CapturePlayback.Tests
{
    // One class: the shims share their output buffers and the shared memory pool.
    public class EventShim1Tests : IDisposable
    {
        private AppDomain m_Instrument;
        private CapturePlaybackAlgorithm m_Algorithm;
        /// <summary>
        /// Entries appear in the order the handler is called, which the indexed assertions rely on.
        /// </summary>
        private List<CapturePlaybackOutputs> m_Received = new List<CapturePlaybackOutputs>();

        public EventShim1Tests()
        {
            AppDomainSetup setup = new AppDomainSetup();
            // Sets the new domain's assembly path to the test run's folder, so
            // CreateInstanceAndUnwrap can load the algorithm's assembly there.
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            m_Instrument = AppDomain.CreateDomain("Instrument", null, setup);
            m_Algorithm = (CapturePlaybackAlgorithm)m_Instrument.CreateInstanceAndUnwrap(
                typeof(CapturePlaybackAlgorithm).Assembly.FullName, typeof(CapturePlaybackAlgorithm).FullName);
        }

        public void Dispose()
        {
            AppDomain.Unload(m_Instrument);
        }

        private void OnComplete(object sender, object outputs)
        {
            m_Received.Add((CapturePlaybackOutputs)outputs);
        }

        private Capture Subscribe(CompleteEventHandler shim)
        {
            // Only CaptureID is set. A new Guid per call gives each shim its own handler entry.
            Capture capture = new Capture();
            capture.CaptureID = Guid.NewGuid();
            m_Algorithm.AddCompleteEventHandler(shim, capture.CaptureID);
            return capture;
        }

        [Fact]
        public void RemotedValuesReachTheHandlerWholeOnce()
        {
            Capture capture = Subscribe(EventShim1.Create(OnComplete));
            double[] doubles = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            float[] floats = { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f, 6.5f };

            // Ten values in chunks of 4 make 3 chunks (4, 4, 2). Assert.Single expects them to
            // reach the handler as one call.
            m_Algorithm.Play(capture, doubles, 4, false);
            Assert.Single(m_Received);
            Assert.Equal(doubles, m_Received[0].Data);

            // Six floats in chunks of 4 make 2 chunks (4 and 2), expected as a second single call.
            m_Algorithm.Play(capture, floats, 4, false);
            Assert.Equal(2, m_Received.Count);
            Assert.Equal(floats, m_Received[1].DataFloat);

            // A chunk length equal to the count makes a single chunk each time, still expected as
            // one call apiece.
            m_Algorithm.Play(capture, doubles, doubles.Length, false);
            m_Algorithm.Play(capture, floats, floats.Length, false);
            Assert.Equal(4, m_Received.Count);
            Assert.Equal(doubles, m_Received[2].Data);
            Assert.Equal(floats, m_Received[3].DataFloat);
        }

        [Fact]
        public void SharedMemoryPoolValuesReachTheHandler()
        {
            Capture capture = Subscribe(EventShim1.Create(OnComplete));
            double[] doubles = { 1, 2, 3, 4 };
            float[] floats = { 0.25f, 0.75f };

            // A chunk length of 0 is passed because the pool path returns before the chunk count
            // is divided by it.
            m_Algorithm.Play(capture, doubles, 0, true);
            m_Algorithm.Play(capture, floats, 0, true);

            Assert.Equal(2, m_Received.Count);
            // The float play rewrites the start of the pool, so the doubles must have been read
            // out before it.
            Assert.Equal(doubles, m_Received[0].Data);
            Assert.Equal(floats, m_Received[1].DataFloat);
        }

        [Fact]
        public void EachIndexKeepsItsOwnBuffer()
        {
            // Indexes 1 and 2 select separate entries in the static output buffers.
            Capture first = Subscribe(EventShim1.Create(OnComplete, 1));
            Capture second = Subscribe(EventShim1.Create(OnComplete, 2));

            m_Algorithm.Play(first, new double[] { 1, 2, 3, 4 }, 2, false);
            m_Algorithm.Play(second, new double[] { 5, 6, 7, 8 }, 2, false);
            Assert.Equal(new double[] { 1, 2, 3, 4 }, m_Received[0].Data);
            Assert.Equal(new double[] { 5, 6, 7, 8 }, m_Received[1].Data);

            // The buffer for index 1 held 4 values. AllocateOutputBufferDoubleIfNeeded replaces it
            // because the length now differs, so Data is exactly 9 and 10.
            m_Algorithm.Play(first, new double[] { 9, 10 }, 1, false);
            Assert.Equal(new double[] { 9, 10 }, m_Received[2].Data);
        }

        [Fact]
        public void ShimsOnTwoThreadsHandOnEachResultOnce()
        {
            // A million plays per thread make it likely that calls from the two shims interleave.
            const int Plays = 1000000;
            int[] calls = new int[2];
            // calls[0] is only incremented by the worker thread and calls[1] only by the main
            // thread, so the counters themselves never race.
            CompleteEventHandler chunked = EventShim1.Create(delegate { calls[0]++; }, 3);
            CompleteEventHandler whole = EventShim1.Create(delegate { calls[1]++; }, 4);
            Thread thread = new Thread(delegate()
            {
                for (int play = 0; play < Plays; play++)
                {
                    // The shim is called directly rather than through the algorithm. Each pair of
                    // chunks should yield one handler call.
                    chunked(m_Algorithm, Chunk(0, 2));
                    chunked(m_Algorithm, Chunk(1, 2));
                }
            });

            thread.Start();
            for (int play = 0; play < Plays; play++)
            {
                // Chunk(0, 1) is a complete one-chunk result, so every call should reach the
                // handler.
                whole(m_Algorithm, Chunk(0, 1));
            }
            // Joining before the assertion ensures that all of the worker's increments have
            // finished.
            thread.Join();

            Assert.Equal(new int[] { Plays, Plays }, calls);
        }

        // One of count chunks of two values each, as the instrument sends it.
        private static CapturePlaybackOutputs Chunk(int index, int count)
        {
            // With count chunks of two values each, the total is 2 × count values. Chunk(1, 2)
            // belongs to 4 values, which makes 2 acquisition points, matching values.Length / 2 in
            // Play.
            CapturePlaybackOutputs outputs = new CapturePlaybackOutputs();
            outputs.SetRemotedData(new double[] { 1, 2 });
            outputs.SetAcquisitionPoints(count);
            outputs.SetChunkCount(count);
            outputs.SetChunkIndex(index);
            return outputs;
        }

        [Fact]
        public void SameProcessOutputsReachTheHandlerUnchanged()
        {
            CapturePlaybackOutputs outputs = new CapturePlaybackOutputs();
            outputs.SetRemotedData(new double[] { 1, 2 });
            outputs.SetChunkCount(2);

            // The outputs object is handed in within the same domain, not received through
            // remoting.
            EventShim1.Create(OnComplete)(this, outputs);

            // Assert.Single returns the sole entry. The test expects the very same object, with
            // Data still left null.
            Assert.Same(outputs, Assert.Single(m_Received));
            Assert.Null(outputs.Data);
        }
    }
}
