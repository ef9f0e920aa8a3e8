// Stands in for the VolumeTable package's point cloud records (metadata, columns, points, data dimensions).
using System.Collections.Generic;
using UnityEngine;

namespace VolumeTable
{
    // Indices into CloudGlobalMetaData.displayCollumnsConfiguration.
    public enum DataDims
    {
        x,
        y,
        z,
        time,
        intensity,
        trajectory,
    }

    public class CloudGlobalMetaData
    {
        public List<ColumnMetadata> columnMetaDataList = new List<ColumnMetadata>();
        public int[] displayCollumnsConfiguration;
        public string fileName;
        public List<float> timeList;
        public float lowerframeLimit, upperframeLimit, lowertimeLimit, uppertimeLimit;
        public float maxRange;
        public Vector3 offsetVector;
        public float normed_xMax, normed_xMin, normed_yMax, normed_yMin, normed_zMax, normed_zMin;
        public Vector3 box_scale;
        public Vector3 scale;
        public string colormapName;
        public bool colormapReversed;
        public float point_size;
        public float xMax, xMin, yMax, yMin, zMax, zMin, iMax, iMin, tMax, tMin, upperLimit, lowerLimit;
    }

    public class ColumnMetadata
    {
        public int ColumnID;
        public float MinValue, MaxValue, Range, MinThreshold, MaxThreshold;
    }

    public class PointData
    {
        public int id;
        public Vector3 position, normed_position;
        public float intensity, time, trajectory, size, depth, _color_index;
        public int frame;
        public Color color;
    }

    public class PointMetaData
    {
        public int id;
        public float selection_time;
        public int selection_group;
        public bool isSelected, isHidden;
    }
}
