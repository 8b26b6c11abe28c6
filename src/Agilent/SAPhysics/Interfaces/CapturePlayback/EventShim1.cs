/*
 * Wraps a CompleteEventHandler so that completion events arriving through .NET Remoting have their
 * data assembled into one array before the wrapped handler runs. Create builds a shim bound to an
 * output buffer slot and returns a delegate to its CompleteEventShim. Each event's
 * IRemotedEventArgs decides the path: remoted double or float data is taken whole or collected
 * chunk by chunk into the inherited buffer, shared-pool data is read into that buffer, and
 * anything else passes straight through. The wrapped handler is not invoked for intermediate
 * chunks.
 */
using System;
using Agilent.Physics;
using System.Runtime.Remoting;

namespace Agilent.SAPhysics.CapturePlayback
{
    public class EventShim1 : PhysicsResultShim1
    {
        /// <summary>
        /// Set when the current event completes a result; cleared before the wrapped handler runs,
        /// so each event starts unset.
        /// </summary>
        private bool m_ReadyToSend;
        private CompleteEventHandler m_CompleteEvent;
        /// <summary>
        /// Slot in the inherited output buffer collections that this shim writes to; zero when
        /// built through the one-argument Create.
        /// </summary>
        private int m_OutputBufferIndex;
        private int m_DestinationIndex;  // Used to track position in output double array
        private int m_DestinationIndexFloat; // Used to track position in output float array

        /// <summary>
        /// Each call makes a separate shim, so chunk position and ready state are never shared
        /// between the returned delegates.
        /// </summary>
        public static CompleteEventHandler Create(CompleteEventHandler target)
        {
            return new CompleteEventHandler(new EventShim1(target).CompleteEventShim);
        }

        public static CompleteEventHandler Create(CompleteEventHandler target, int index)
        {
            return new CompleteEventHandler(new EventShim1(target, index).CompleteEventShim);
        }

        private EventShim1(CompleteEventHandler completeEvent)
        {
            m_CompleteEvent += completeEvent;
        }

        private EventShim1(CompleteEventHandler completeEvent, int index)
        {
            m_CompleteEvent += completeEvent;
            m_OutputBufferIndex = index;
        }

        public void CompleteEventShim(object sender, object outputs)
        {
            IRemotedEventArgs args = outputs as IRemotedEventArgs;
            bool senderIsTransparent = RemotingServices.IsTransparentProxy(sender);

            // The transparent-proxy checks come first, so a remote sender carrying double data is
            // handled here even when ChunkCount is -1.
            if (senderIsTransparent && args.RemotedData != null)
            {
                // The buffer is sized to twice AcquisitionPoints: for 1000 points, 2000 doubles.
                AllocateOutputBufferDoubleIfNeeded(m_OutputBuffersDouble, args.AcquisitionPoints * 2, m_OutputBufferIndex);

                if (args.ChunkCount > 1)
                {
                    ChunkDoubles(sender, args);
                }
                else
                {
                    // A single chunk already holds the complete array, so it is handed over
                    // directly without passing through the buffer.
                    args.SetRemotedDataToData(args.RemotedData);
                    m_ReadyToSend = true;
                }
            }
            else if (senderIsTransparent && args.RemotedDataFloat != null)
            {
                AllocateOutputBufferFloatIfNeeded(m_OutputBuffersFloat, args.AcquisitionPoints * 2, m_OutputBufferIndex);

                if (args.ChunkCount > 1)
                {
                    ChunkFloats(sender, args);
                }
                else
                {
                    args.SetRemotedDataFloatToDataFloat(args.RemotedDataFloat);
                    m_ReadyToSend = true;
                }
            }
            else if (args.ChunkCount == -1)
            {
                // We're using shared memory pool

                if (args.ChunkIndex == -1)
                {
                    // This is a double
                    AllocateOutputBufferDoubleIfNeeded(m_OutputBuffersDouble, args.AcquisitionPoints * 2, m_OutputBufferIndex);

                    SharedMemoryPool_Read(m_OutputBuffersDouble[m_OutputBufferIndex], 0, 0, args.AcquisitionPoints * 2);

                    args.SetRemotedDataToData(m_OutputBuffersDouble[m_OutputBufferIndex]);
                }
                else if (args.ChunkIndex == -2)
                {
                    // This is a float
                    AllocateOutputBufferFloatIfNeeded(m_OutputBuffersFloat, args.AcquisitionPoints * 2, m_OutputBufferIndex);

                    SharedMemoryPool_Read(m_OutputBuffersFloat[m_OutputBufferIndex], 0, 0, args.AcquisitionPoints * 2);

                    args.SetRemotedDataFloatToDataFloat(m_OutputBuffersFloat[m_OutputBufferIndex]);
                }

                // Also set when ChunkIndex is neither -1 nor -2; then nothing is read and outputs
                // passes through unchanged.
                m_ReadyToSend = true;
            }
            else
            {
                // Local senders, and remote senders with no payload, are forwarded untouched.
                m_ReadyToSend = true;
            }

            // For a multi-chunk transfer this is true only after the last chunk; earlier chunks
            // return without notifying.
            if (m_ReadyToSend)
            {
                m_ReadyToSend = false; // Reset

                // The handler receives the same outputs object, whose data was replaced through
                // the setter calls above.
                m_CompleteEvent(sender, outputs);
            }
        }

        /// <summary>
        /// Expects chunks in order starting at index 0: the destination offset is reset only at
        /// chunk 0 and advanced by the full length of each earlier chunk.
        /// </summary>
        private void ChunkDoubles(object sender, IRemotedEventArgs eventArgs)
        {
            // Start of first chunk
            if (eventArgs.ChunkIndex == 0)
            {
                // reset dest index
                m_DestinationIndex = 0;
            }

            // Example: 1000 points sent in three chunks of 800; chunks 0 and 1 fill positions 0 to
            // 1599, and the last copies 2000 - 1600 = 400 values, ignoring any extra length in its
            // array.
            if (eventArgs.ChunkIndex == (eventArgs.ChunkCount - 1))
            {
                // This is the last chunk, so copy only what we were sent, not what we allocated
                int length = (eventArgs.AcquisitionPoints * 2) - m_DestinationIndex;

                // Copy from last chunk to member array
                Array.Copy(eventArgs.RemotedData, 0, m_OutputBuffersDouble[m_OutputBufferIndex], m_DestinationIndex, length);

                // Combined array
                eventArgs.SetRemotedDataToData(m_OutputBuffersDouble[m_OutputBufferIndex]);

                m_ReadyToSend = true;
            }
            else
            {
                // Copy from chunk to member array
                Array.Copy(eventArgs.RemotedData, 0, m_OutputBuffersDouble[m_OutputBufferIndex], m_DestinationIndex, eventArgs.RemotedData.Length);

                // Advance
                m_DestinationIndex += eventArgs.RemotedData.Length;
            }
        }

        /// <summary>
        /// Same assembly as ChunkDoubles, with its own offset field so that float and double
        /// transfers keep separate positions.
        /// </summary>
        private void ChunkFloats(object sender, IRemotedEventArgs eventArgs)
        {
            // Start of first chunk
            if (eventArgs.ChunkIndex == 0)
            {
                // reset dest index
                m_DestinationIndexFloat = 0;
            }

            if (eventArgs.ChunkIndex == (eventArgs.ChunkCount - 1))
            {
                // This is the last chunk, so copy only what we were sent, not what we allocated
                int length = (eventArgs.AcquisitionPoints * 2) - m_DestinationIndexFloat;

                // Copy from last chunk to member array
                Array.Copy(eventArgs.RemotedDataFloat, 0, m_OutputBuffersFloat[m_OutputBufferIndex], m_DestinationIndexFloat, length);

                // Combined array
                eventArgs.SetRemotedDataFloatToDataFloat(m_OutputBuffersFloat[m_OutputBufferIndex]);

                m_ReadyToSend = true;
            }
            else
            {
                // Copy from chunk to member array
                Array.Copy(eventArgs.RemotedDataFloat, 0, m_OutputBuffersFloat[m_OutputBufferIndex], m_DestinationIndexFloat, eventArgs.RemotedDataFloat.Length);

                // Advance
                m_DestinationIndexFloat += eventArgs.RemotedDataFloat.Length;
            }
        }
    }
}
