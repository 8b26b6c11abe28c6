/*
 * Describes the event data that EventShim1 reads to assemble remoted sample arrays: the double or
 * float payload, the acquisition point count, and the chunk count and index, plus their setters.
 */
using Agilent.Physics;

namespace Agilent.SAPhysics.CapturePlayback
{
    public interface IRemotedEventArgs
    {
        double[] RemotedData { get; }
        float[] RemotedDataFloat { get; }
        int AcquisitionPoints { get; }
        int ChunkCount { get; }
        int ChunkIndex { get; }

        void SetRemotedData(double[] arg);
        void SetRemotedDataFloat(float[] arg);
        void SetAcquisitionPoints(int arg);
        void SetChunkCount(int arg);
        void SetChunkIndex(int arg);

        [MethodImplementation("SetData(arg);")]
        void SetRemotedDataToData(double[] arg);

        [MethodImplementation("SetDataFloat(arg);")]
        void SetRemotedDataFloatToDataFloat(float[] arg);
    }

    /// <summary>
    /// Data source stored in Capture.DataSource; BBIQ_DIF is its default zero value.
    /// </summary>
    public enum CapturePlaybackDataSourceEnum
    {
        BBIQ_DIF,
        Toronado2_DIF,
        WideBand_DIF,
        WideBand_RAID,
        WideBand_RTSA,
        AuxWideBand_DIF,
    }
}
