using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Diva.Communication;
using Diva.Volume;
using Xunit;

namespace Tests.Compute
{
    public class VoxelLearningTests
    {
        private static Connection Loopback()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new Connection("localhost", port);
        }

        [Fact]
        public void TrainsOnTheLabelledVoxelsThenAnswersEachVoxelsClass()
        {
            // Class 1 is dark and class 2 bright in both features; one voxel in four is labelled (0: unlabelled).
            Random random = new Random(1);
            byte[] classes = Enumerable.Range(0, 400).Select(i => (byte)random.Next(1, 3)).ToArray();
            byte[] Feature() => classes.Select(c => (byte)(c == 1 ? random.Next(0, 100) : random.Next(150, 256))).ToArray();
            byte[] mean = Feature(), median = Feature();
            byte[] labels = classes.Select((c, i) => i % 4 == 0 ? c : (byte)0).ToArray();
            bool[] enabled = new bool[Enum.GetValues<FeatureType>().Length];
            enabled[(int)FeatureType.MEAN_3x3x3] = enabled[(int)FeatureType.MEDIAN_3x3x3] = true;
            string classifier = Path.Combine(Path.GetTempPath(), "diva-" + Guid.NewGuid().ToString("N") + ".pckl");

            ContextCommunication communication = new ContextCommunication { _training_existing_classifier_path = "", _training_new_classifier_path = classifier };
            communication.SendFeaturesForTraining(Loopback(), enabled, new List<byte[]> { labels, mean, median });
            Assert.True(SpinWait.SpinUntil(() => File.Exists(classifier), 60000));

            // Inference in two packets of 200 voxels, the second sent once the first is answered.
            communication._inference_classifier_path = classifier;
            List<byte[]> received = new List<byte[]>();
            List<byte> answers = new List<byte>();
            List<KeyValuePair<FeatureType, byte[]>> Packet(int start) => new List<KeyValuePair<FeatureType, byte[]>>
            {
                new KeyValuePair<FeatureType, byte[]>(FeatureType.MEAN_3x3x3, mean[start..(start + 200)]),
                new KeyValuePair<FeatureType, byte[]>(FeatureType.MEDIAN_3x3x3, median[start..(start + 200)]),
            };
            Connection connection = Loopback();
            communication.SendFeaturePacketsForInference(connection, new VolumeData(), Packet(0), ref received, 2, true, v => answers.AddRange(received[0]));
            Assert.True(SpinWait.SpinUntil(() => communication.ClassificationCommunicationStatus() == CommunicationStatus.WAITING, 60000));
            communication.SendFeaturePacketsForInference(connection, new VolumeData(), Packet(200), ref received, 2, false, v => answers.AddRange(received[0]));
            Assert.True(SpinWait.SpinUntil(() => answers.Count == 400, 60000));
            Assert.Equal(classes, answers);
            File.Delete(classifier);
        }
    }
}
