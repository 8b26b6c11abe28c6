/*
 * Checks that a Capture built from two-element arrays round-trips through BinaryFormatter with all
 * eight values equal.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Agilent.SAPhysics.CapturePlayback;
using Xunit;

namespace CapturePlayback.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void CaptureSurvivesSerialization()
        {
            // Every array holds distinct values, so a field swapped during serialization would
            // fail an assertion.
            Capture capture = new Capture(new int[] { 100, 200 }, new int[] { 1, 2 }, new double[] { 0.5, 1.5 }, new bool[] { true, false },
                CapturePlaybackDataSourceEnum.WideBand_RTSA, Guid.NewGuid(), "Recording", Guid.NewGuid());
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, capture);
            // Without rewinding, Deserialize would start at the end of the stream and find nothing
            // to read.
            stream.Position = 0;

            Capture copy = (Capture)formatter.Deserialize(stream);

            Assert.Equal(capture.AcquisitionPoints, copy.AcquisitionPoints);
            Assert.Equal(capture.Offset, copy.Offset);
            Assert.Equal(capture.GainCompensation, copy.GainCompensation);
            // xUnit's Assert.Equal compares arrays element by element, not by reference.
            Assert.Equal(capture.EnabledChannels, copy.EnabledChannels);
            Assert.Equal(capture.DataSource, copy.DataSource);
            Assert.Equal(capture.CaptureID, copy.CaptureID);
            Assert.Equal(capture.CaptureName, copy.CaptureName);
            Assert.Equal(capture.ResourceHandle, copy.ResourceHandle);
        }
    }
}
