using System.Collections.Generic;
using System.IO;
using System.Linq;
using Diva.Export;
using Diva.Interface;
using Diva.Volume;
using UnityEngine;
using VolumeTable;
using Xunit;

namespace Tests.Trajectories
{
    public class TrajectoryTests
    {
        [Fact]
        public void LoadsACsvCloudUnderTheVolumeThenExportsTheSelectedTrajectory()
        {
            Host.Reset();
            string csv = Path.Combine(Path.GetTempPath(), "diva-trajectories-" + System.Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(csv, new[] { "trajectory,time,x,y,z", "1,0.5,1,1,1", "1,1.5,2,1,1", "2,0.5,8,8,8", "2,1.5,9,8,8" });
            Volume volume = new Volume { _volume_data = new VolumeData { _width = 10, _height = 10, _depth = 20 } };
            GameObject parent = new GameObject("Volume");
            Object.Instantiate(Resources.Load("Diva/Trajectories/Trajectories", typeof(GameObject)));
            CloudTrajectoryLoader.instance.LoadFromFile(csv, parent, volume);

            TrajectoriesManager manager = TrajectoriesManager.instance;
            CloudData cloud = manager.data;
            Assert.Same(parent.transform, cloud.transform.parent.parent);
            Mesh mesh = cloud.GetComponent<MeshFilter>().mesh;
            Assert.Equal(4, mesh.vertices.Length);
            Assert.True(mesh.vertices[3] == new Vector3(0.4f, 0.3f, -0.1f));

            // Only frame 0 (time 0.5) shown, with bigger points.
            manager.SetTimeStep(0, 0);
            manager.SetPointSize(0.01f);
            Assert.Equal(new[] { 0f, 1f, 0f, 1f }, mesh.uv3.Select(flags => flags.y));
            Assert.Equal(0.01f, cloud.GetComponent<MeshRenderer>().material.GetFloat("Size"));

            // A hit on trajectory 2's shown point selects it at the next frame; the start keeps the list in the
            // volume's annotations, which the export reads.
            HashSet<float> selected = null;
            manager.OnTrajectorySelection += s => selected = s;
            manager.SelectPoint(new Vector3(8.1f, 8, 8), 20);
            Assert.Null(selected);
            Host.Frame();
            Assert.Equal(new[] { 2f }, selected);
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, mesh.uv3.Select(flags => flags.x));

            volume._annotation_data_dictionary[WidgetType.PointCloudTrajectory] = new PointCloudTrajectoryData { _trajectory_id_list = selected.ToList() };
            string exported = Path.ChangeExtension(csv, ".export.csv");
            Assert.Equal(ExportStatus.SUCCESS, new ContextExport().ExportTrajectory(volume, csv, exported));
            Assert.Equal(new[] { "trajectory,time,x,y,z", "2,0.5,8,8,8,", "2,1.5,9,8,8," }, File.ReadAllLines(exported));
            File.Delete(csv);
            File.Delete(exported);
        }
    }
}
