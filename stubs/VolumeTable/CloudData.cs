// Stands in for the VolumeTable package's CloudData: the point cloud's tables, as CloudTrajectoryLoader fills them.
using System.Collections.Generic;
using UnityEngine;

namespace VolumeTable
{
    public class CloudData : MonoBehaviour
    {
        public CloudGlobalMetaData globalMetaData = new CloudGlobalMetaData();
        public List<float[]> columnData;
        public Dictionary<int, PointData> pointDataTable = new Dictionary<int, PointData>();
        public Dictionary<int, PointMetaData> pointMetaDataTable = new Dictionary<int, PointMetaData>();

        public void CreatePointData(int id, Vector3 position, Vector3 normed_position, float intensity, float time, float trajectory, Color color, float size)
        {
            pointDataTable[id] = new PointData { id = id, position = position, normed_position = normed_position, intensity = intensity,
                                                 time = time, trajectory = trajectory, color = color, size = size };
        }

        public void CreatePointMetaData(int id, float selection_time, int selection_group)
        {
            pointMetaDataTable[id] = new PointMetaData { id = id, selection_time = selection_time, selection_group = selection_group };
        }

        public void InitGlobalCloudConstant(float xMax, float xMin, float yMax, float yMin, float zMax, float zMin, float iMax, float iMin,
                                            float tMax, float tMin, float upperLimit, float lowerLimit)
        {
            globalMetaData.xMax = xMax;
            globalMetaData.xMin = xMin;
            globalMetaData.yMax = yMax;
            globalMetaData.yMin = yMin;
            globalMetaData.zMax = zMax;
            globalMetaData.zMin = zMin;
            globalMetaData.iMax = iMax;
            globalMetaData.iMin = iMin;
            globalMetaData.tMax = tMax;
            globalMetaData.tMin = tMin;
            globalMetaData.upperLimit = upperLimit;
            globalMetaData.lowerLimit = lowerLimit;
        }
    }
}
