// Stand-in for the instrument side (a device, not rebuilt): the result that its capture playback algorithm raises.
using System;

namespace Agilent.SAPhysics.CapturePlayback
{
    [Serializable]
    public class CapturePlaybackOutputs : IRemotedEventArgs
    {
        private double[] m_Data;
        private float[] m_DataFloat;
        private double[] m_RemotedData;
        private float[] m_RemotedDataFloat;
        private int m_AcquisitionPoints;
        private int m_ChunkCount;
        private int m_ChunkIndex;

        public double[] Data
        {
            get { return m_Data; }
        }

        public float[] DataFloat
        {
            get { return m_DataFloat; }
        }

        public double[] RemotedData
        {
            get { return m_RemotedData; }
        }

        public float[] RemotedDataFloat
        {
            get { return m_RemotedDataFloat; }
        }

        public int AcquisitionPoints
        {
            get { return m_AcquisitionPoints; }
        }

        public int ChunkCount
        {
            get { return m_ChunkCount; }
        }

        public int ChunkIndex
        {
            get { return m_ChunkIndex; }
        }

        public void SetData(double[] arg)
        {
            m_Data = arg;
        }

        public void SetDataFloat(float[] arg)
        {
            m_DataFloat = arg;
        }

        public void SetRemotedData(double[] arg)
        {
            m_RemotedData = arg;
        }

        public void SetRemotedDataFloat(float[] arg)
        {
            m_RemotedDataFloat = arg;
        }

        public void SetAcquisitionPoints(int arg)
        {
            m_AcquisitionPoints = arg;
        }

        public void SetChunkCount(int arg)
        {
            m_ChunkCount = arg;
        }

        public void SetChunkIndex(int arg)
        {
            m_ChunkIndex = arg;
        }

        public void SetRemotedDataToData(double[] arg)
        {
            SetData(arg);
        }

        public void SetRemotedDataFloatToDataFloat(float[] arg)
        {
            SetDataFloat(arg);
        }
    }
}
