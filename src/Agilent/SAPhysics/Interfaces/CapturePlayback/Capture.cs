/*
 * Holds the settings that describe one capture (four arrays of acquisition points, offsets, gain
 * compensation and enabled flags, plus a data source, two Guids and a name) and serializes them
 * with custom keys. GetObjectData writes each field under a "Capture+" prefixed key, and the
 * (SerializationInfo, StreamingContext) constructor reads the same keys back, so the two lists
 * must stay in step.
 */
using System;
using System.Runtime.Serialization;

namespace Agilent.SAPhysics.CapturePlayback
{
    /// <summary>
    /// Marking the class Serializable while also implementing ISerializable makes the formatter
    /// call GetObjectData and the special constructor instead of copying fields by reflection.
    /// </summary>
    [Serializable]
    public class Capture : ISerializable
    {
        private int[] m_AcquisitionPoints;
        private int[] m_Offset;
        private double[] m_GainCompensation;
        private bool[] m_EnabledChannels;
        private CapturePlaybackDataSourceEnum m_DataSource;
        private Guid m_CaptureID;
        private string m_CaptureName;
        private Guid m_ResourceHandle;

        /// <summary>
        /// Properties hand out and store array references directly, so a caller that changes an
        /// element of the returned array changes this capture's state.
        /// </summary>
        public int[] AcquisitionPoints
        {
            get { return m_AcquisitionPoints; }
            set { m_AcquisitionPoints = value; }
        }

        public int[] Offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public double[] GainCompensation
        {
            get { return m_GainCompensation; }
            set { m_GainCompensation = value; }
        }

        public bool[] EnabledChannels
        {
            get { return m_EnabledChannels; }
            set { m_EnabledChannels = value; }
        }

        public CapturePlaybackDataSourceEnum DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }

        public Guid CaptureID
        {
            get { return m_CaptureID; }
            set { m_CaptureID = value; }
        }

        public string CaptureName
        {
            get { return m_CaptureName; }
            set { m_CaptureName = value; }
        }

        public Guid ResourceHandle
        {
            get { return m_ResourceHandle; }
            set { m_ResourceHandle = value; }
        }


        /// <summary>
        /// Stores every argument as given, with no null or length checks; the four arrays are kept
        /// by reference, not copied.
        /// </summary>
        public Capture(int[] acquisitionPoints, int[] offset, double[] gainCompensation, bool[] enabledChannels, CapturePlaybackDataSourceEnum dataSource, Guid captureID, string captureName, Guid resourceHandle)
        {
            this.AcquisitionPoints = acquisitionPoints;
            this.Offset = offset;
            this.GainCompensation = gainCompensation;
            this.EnabledChannels = enabledChannels;
            this.DataSource = dataSource;
            this.CaptureID = captureID;
            this.CaptureName = captureName;
            this.ResourceHandle = resourceHandle;
        }

        /// <summary>
        /// Leaves the arrays and the name null, both Guids as Guid.Empty, and DataSource as
        /// BBIQ_DIF, the enum's zero value.
        /// </summary>
        public Capture()
        {
        }

        /// <summary>
        /// Keys must match those written by GetObjectData exactly; GetValue throws
        /// SerializationException for a missing key, so renaming one breaks reading data serialized
        /// under the old name.
        /// </summary>
        public Capture(SerializationInfo info, StreamingContext context)
        {
            this.m_AcquisitionPoints = (int[])info.GetValue("Capture+m_AcquisitionPoints", typeof(int[]));
            this.m_Offset = (int[])info.GetValue("Capture+m_Offset", typeof(int[]));
            this.m_GainCompensation = (double[])info.GetValue("Capture+m_GainCompensation", typeof(double[]));
            this.m_EnabledChannels = (bool[])info.GetValue("Capture+m_EnabledChannels", typeof(bool[]));
            this.m_DataSource = (CapturePlaybackDataSourceEnum)info.GetValue("Capture+m_DataSource", typeof(CapturePlaybackDataSourceEnum));
            this.m_CaptureID = (Guid)info.GetValue("Capture+m_CaptureID", typeof(Guid));
            this.m_CaptureName = (string)info.GetValue("Capture+m_CaptureName", typeof(string));
            this.m_ResourceHandle = (Guid)info.GetValue("Capture+m_ResourceHandle", typeof(Guid));
        }

        /// <summary>
        /// Writes the same eight keys the deserialization constructor reads; a new field needs a
        /// matching entry in both places.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Capture+m_AcquisitionPoints", m_AcquisitionPoints);
            info.AddValue("Capture+m_Offset", m_Offset);
            info.AddValue("Capture+m_GainCompensation", m_GainCompensation);
            info.AddValue("Capture+m_EnabledChannels", m_EnabledChannels);
            info.AddValue("Capture+m_DataSource", m_DataSource);
            info.AddValue("Capture+m_CaptureID", m_CaptureID);
            info.AddValue("Capture+m_CaptureName", m_CaptureName);
            info.AddValue("Capture+m_ResourceHandle", m_ResourceHandle);
        }
    }
}
