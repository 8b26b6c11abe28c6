using System;
using System.Collections.Concurrent;
using System.IO.MemoryMappedFiles;

namespace Agilent.Physics
{
    // Base of the result shims: a shim's handler is called back by the remote algorithm across .NET remoting.
    public class PhysicsResultShim1 : MarshalByRefObject
    {
        // The named memory-mapped file that the instrument side writes and the shims read.
        public const string SharedMemoryPoolName = "Agilent.Physics.SharedMemoryPool";

        // One output buffer per index, shared by all shims of the AppDomain.
        protected static ConcurrentDictionary<int, double[]> m_OutputBuffersDouble = new ConcurrentDictionary<int, double[]>();
        /// <summary>
        /// Float buffers are kept apart from double ones, so one index can hold one of each.
        /// </summary>
        protected static ConcurrentDictionary<int, float[]> m_OutputBuffersFloat = new ConcurrentDictionary<int, float[]>();

        /// <summary>
        /// A buffer is replaced only when it is missing or of another length. One of the same
        /// length is reused with its old contents, and every caller of that index shares it.
        /// </summary>
        protected static void AllocateOutputBufferDoubleIfNeeded(ConcurrentDictionary<int, double[]> buffers, int length, int index)
        {
            double[] buffer;
            if (!buffers.TryGetValue(index, out buffer) || buffer.Length != length)
            {
                buffers[index] = new double[length];
            }
        }

        protected static void AllocateOutputBufferFloatIfNeeded(ConcurrentDictionary<int, float[]> buffers, int length, int index)
        {
            float[] buffer;
            if (!buffers.TryGetValue(index, out buffer) || buffer.Length != length)
            {
                buffers[index] = new float[length];
            }
        }

        // Copies count values from poolPosition (in bytes) of the shared memory pool into destination.
        protected static void SharedMemoryPool_Read<T>(T[] destination, int destinationIndex, long poolPosition, int count) where T : struct
        {
            // The pool is opened by name on every read. OpenExisting throws when the instrument
            // side has not yet created the map.
            using (MemoryMappedFile pool = MemoryMappedFile.OpenExisting(SharedMemoryPoolName))
            using (MemoryMappedViewAccessor view = pool.CreateViewAccessor())
            {
                // poolPosition counts bytes and count counts elements. For doubles at position 0,
                // the third value starts at byte 16.
                view.ReadArray(poolPosition, destination, destinationIndex, count);
            }
        }
    }
}
