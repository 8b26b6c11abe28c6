// Stand-in for the instrument side (a device, not rebuilt): it keeps the completion handlers
// and plays a capture's values back to them as remoted results.
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using Agilent.Physics;

namespace Agilent.SAPhysics.CapturePlayback
{
    public class CapturePlaybackAlgorithm : MarshalByRefObject, ICapturePlaybackEventsAlgorithm
    {
        private const long SharedMemoryPoolCapacity = 1 << 24;

        private Dictionary<Guid, CompleteEventHandler> m_CompleteEvents = new Dictionary<Guid, CompleteEventHandler>();
        private MemoryMappedFile m_SharedMemoryPool;

        public void AddCompleteEventHandler(CompleteEventHandler d, Guid guid)
        {
            CompleteEventHandler handlers;
            m_CompleteEvents.TryGetValue(guid, out handlers);
            m_CompleteEvents[guid] = handlers + d;
        }

        public void RemoveCompleteEventHandler(CompleteEventHandler d, Guid guid)
        {
            CompleteEventHandler handlers;
            if (m_CompleteEvents.TryGetValue(guid, out handlers))
            {
                m_CompleteEvents[guid] = handlers - d;
            }
        }

        // Plays values (interleaved I/Q, double[] or float[]) back to the handlers of capture.CaptureID:
        // through the shared memory pool, or else in chunks of chunkLength (one piece when chunkLength >= values.Length).
        public void Play(Capture capture, Array values, int chunkLength, bool throughSharedMemoryPool)
        {
            CompleteEventHandler handlers;
            if (!m_CompleteEvents.TryGetValue(capture.CaptureID, out handlers) || handlers == null)
            {
                return;
            }

            if (throughSharedMemoryPool)
            {
                WriteToSharedMemoryPool(values);
                CapturePlaybackOutputs outputs = new CapturePlaybackOutputs();
                outputs.SetAcquisitionPoints(values.Length / 2);
                outputs.SetChunkCount(-1);
                outputs.SetChunkIndex(values is double[] ? -1 : -2);
                handlers(this, outputs);
                return;
            }

            int chunkCount = (values.Length + chunkLength - 1) / chunkLength;
            for (int chunkIndex = 0; chunkIndex < chunkCount; chunkIndex++)
            {
                int start = chunkIndex * chunkLength;
                Array chunk = Array.CreateInstance(values.GetType().GetElementType(), Math.Min(chunkLength, values.Length - start));
                Array.Copy(values, start, chunk, 0, chunk.Length);

                CapturePlaybackOutputs outputs = new CapturePlaybackOutputs();
                outputs.SetRemotedData(chunk as double[]);
                outputs.SetRemotedDataFloat(chunk as float[]);
                outputs.SetAcquisitionPoints(values.Length / 2);
                outputs.SetChunkCount(chunkCount);
                outputs.SetChunkIndex(chunkIndex);
                handlers(this, outputs);
            }
        }

        private void WriteToSharedMemoryPool(Array values)
        {
            if (m_SharedMemoryPool == null)
            {
                m_SharedMemoryPool = MemoryMappedFile.CreateOrOpen(PhysicsResultShim1.SharedMemoryPoolName, SharedMemoryPoolCapacity);
            }

            byte[] bytes = new byte[Buffer.ByteLength(values)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            using (MemoryMappedViewAccessor view = m_SharedMemoryPool.CreateViewAccessor())
            {
                view.WriteArray(0, bytes, 0, bytes.Length);
            }
        }
    }
}
