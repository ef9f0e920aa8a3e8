/*
 * Turns a delimited numeric text file into a point-cloud mesh placed under a given parent and tied
 * to a volume. LoadFromFile parses the rows into per-column float arrays, CreateCloudPoint builds
 * the prefab and column statistics, LoadCloudData derives per-point positions, frames and flags,
 * and LoadCloudMesh packs them into a point mesh with a sprite material. The parent and volume
 * passed to LoadFromFile are kept in fields and read again further down the chain, so the other
 * methods depend on that call having run first. The last step hands the cloud to
 * TrajectoriesManager for trajectory display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using VolumeTable;
using Diva.Utilities;
using Application = UnityEngine.Application;

/// <summary>
/// Kept as one persistent instance; the parsing and building state lives in fields that each
/// LoadFromFile call overwrites.
/// </summary>
public class CloudTrajectoryLoader : MonoBehaviour
{
    /// <summary>
    /// The separator can be changed with ChangeSeparator; it has to be set before LoadFromFile,
    /// because every line is split with it.
    /// </summary>
    private const char DefaultSeparator = ',';
    private char Separator = DefaultSeparator;
    /// <summary>
    /// The prefab must hold a child named CloudPoint that carries CloudData, MeshRenderer and
    /// MeshFilter components, and the child must have a parent of its own, since LoadCloudMesh
    /// moves that parent.
    /// </summary>
    public GameObject _cloudPointPrefab;
    // Create an instance of our singleton 
    public static CloudTrajectoryLoader instance;

    public Texture2D _sprite_texture;
    public Texture2D _color_texture;
    public Texture2D _trajectory_color_texture;
    /// <summary>
    /// Set by LoadFromFile and used in LoadCloudMesh as the final parent of the cloud's root
    /// object.
    /// </summary>
    GameObject parent;
    /// <summary>
    /// Supplies the width, height and depth for normalizing positions and the current frame for the
    /// material.
    /// </summary>
    public Diva.Volume.Volume V;
    public GameObject loadedVolume;

    /// <summary>
    /// The first instance to wake becomes the shared one and survives scene loads; any later copy
    /// destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ChangeSeparator(char newSeparator)
    {
        Separator = newSeparator;
    }

    public delegate void OnCloudCreatedEvent(int id);

    public event OnCloudCreatedEvent OnCloudCreated;


    /// <summary>
    /// Stores the parent and volume first, because the later steps read them from fields rather
    /// than taking them as parameters.
    /// </summary>
    public void LoadFromFile(string file_path, GameObject p, Diva.Volume.Volume volume)
    {
        parent = p;
        V = volume;
        string[] lines = File.ReadAllLines(file_path);
        // One list per column, filled row by row, so the data ends up column-major.
        List<List<float>> column_values = new List<List<float>>();
        // new column will be initialized when reading file, it will read the first line to know the number of columns
        int column;

        // number of columns corresponds to number of cloudPoints created
        List<float[]> cloudDataList;
        GameObject newCloudPoint;

        {
            // The column count comes from the first line alone, so the file must have at least one
            // line, and later rows are assumed to have the same field count.
            column = lines[0].Split(Separator).Length;
            for (int i = 0; i < column; i++)
            {
                column_values.Add(new List<float>());
            }
        }


        for (int i = 0; i < lines.Length; i++)
        {
            string[] line = lines[i].Split(Separator);

            // A field that fails to parse is kept as null, and the whole row is then rejected.
            float?[] toParse = new float?[line.Length];
            bool allowAdding = true;

            for (int j = 0; j < line.Length; j++)
            {
                // locale independent parse
                if (!float.TryParse(line[j], NumberStyles.Any, CultureInfo.InvariantCulture, out float tryFloatParsed))
                {
                    toParse[j] = null;
                    allowAdding = false;
                }
                else
                {
                    toParse[j] = tryFloatParsed;
                }
            }

            // Rows with any non-numeric field, such as a header line, are dropped entirely. For
            // "t,x,y", "1,2,3", "4,5,6" only the last two rows are kept, which gives the columns
            // [1,4], [2,5] and [3,6].
            if (allowAdding)
            {
                for (int k = 0; k < line.Length; k++)
                {
                    // The cast cannot fail here, since allowAdding guarantees that every entry was
                    // parsed.
                    column_values[k].Add((float)toParse[k]);
                }
            }
        }

        cloudDataList = new List<float[]>();
        foreach (var values in column_values)
        {
            cloudDataList.Add(values.ToArray());
        }

        newCloudPoint = CreateCloudPoint(cloudDataList, file_path);
        PutInMemory(newCloudPoint);
    }

    private void PutInMemory(GameObject cloud)
    {
    }

    /// <summary>
    /// Only columnDataList and file_path affect the result; the number of points is the length of
    /// the first column.
    /// </summary>
    GameObject CreateCloudPoint(List<float[]> columnDataList, string file_path = null, bool isJSON = false, string json_path = null)
    {
        GameObject go = Instantiate(_cloudPointPrefab);
        GameObject cloudPoint = go.transform.Find("CloudPoint").gameObject;
        CloudData cloudDataRoot = cloudPoint.GetComponent<CloudData>();
        cloudDataRoot.columnData = columnDataList;

        // Each slot holds a column index, and LoadCloudData reads a slot by casting a DataDims
        // value to int to learn which column feeds that dimension.
        int[] display_columns = new int[9]{
            2,
            3,
            4,
            1,
            1,
            0,
            0,
            0,
            0
        };
        cloudDataRoot.globalMetaData.displayCollumnsConfiguration = display_columns;
        for (int i = 0; i < columnDataList.Count; i++)
        {
            ColumnMetadata colMeta = new ColumnMetadata();
            colMeta.ColumnID = i;
            // Starting at positive and negative infinity lets the first value seen replace both
            // bounds.
            colMeta.MinValue = Mathf.Infinity;
            colMeta.MaxValue = Mathf.NegativeInfinity;
            colMeta.Range = 0f;
            colMeta.MinThreshold = 0f;
            colMeta.MaxThreshold = 0f;
            cloudDataRoot.globalMetaData.columnMetaDataList.Add(colMeta);
        }

        for (int i = 0; i < columnDataList[0].Length; i++)
        {
            // Placeholder values; LoadCloudData overwrites the point's position, time, frame,
            // trajectory and color index.
            cloudDataRoot.CreatePointData(i, Vector3.zero, Vector3.zero, 0f, 0f, 0f, Color.black, 0f);
            cloudDataRoot.CreatePointMetaData(i, 0f, -1);
            for (int j = 0; j < columnDataList.Count; j++)
            {
                float column_value = columnDataList[j][i];
                if (column_value < cloudDataRoot.globalMetaData.columnMetaDataList[j].MinValue)
                {
                    cloudDataRoot.globalMetaData.columnMetaDataList[j].MinValue = column_value;
                }
                if (column_value > cloudDataRoot.globalMetaData.columnMetaDataList[j].MaxValue)
                {
                    cloudDataRoot.globalMetaData.columnMetaDataList[j].MaxValue = column_value;
                }
            }
            // This runs after every point, so the final thresholds and range reflect all the data.
            // For a column holding 3, -1, 5, it ends with Min -1, Max 5 and Range 6, and the
            // thresholds are set to match.
            foreach (ColumnMetadata columnMetaData in cloudDataRoot.globalMetaData.columnMetaDataList)
            {
                columnMetaData.MaxThreshold = columnMetaData.MaxValue;
                columnMetaData.MinThreshold = columnMetaData.MinValue;
                columnMetaData.Range = columnMetaData.MaxValue - columnMetaData.MinValue;
            }
        }

        // Needs the column statistics above, because LoadCloudData reads the min, max and range of
        // each configured column.
        LoadCloudData(cloudDataRoot, file_path);

        cloudPoint.name = "CloudPoint";
        cloudPoint.transform.position = go.transform.position;
        cloudPoint.transform.localScale = Vector3.one;

        return cloudPoint;
    }

    public void LoadCloudData(CloudData cloud_data, string file_path = null, bool isJSON = false)
    {
        // Reads the points and statistics built in CreateCloudPoint, writes each point's derived
        // values back into pointDataTable and the global metadata, and then builds the mesh.
        int point_count = cloud_data.columnData[0].Length;
        int[] indices = new int[point_count];
        UnityEngine.Vector3[] point_positions = new UnityEngine.Vector3[point_count];
        float[] point_intensities = new float[point_count];
        float[] point_times = new float[point_count];
        float[] point_trajectories = new float[point_count];
        Color[] point_colors = new Color[point_count];
        List<Vector2> uv = new List<Vector2>();
        List<Vector2> uv_1 = new List<Vector2>();
        List<Vector2> uv2 = new List<Vector2>();
        List<Vector2> uv3 = new List<Vector2>();
        Vector3[] normed_positions = new Vector3[point_count];
        Debug.Log(cloud_data.globalMetaData.columnMetaDataList.Count);

        var columns = cloud_data.globalMetaData.displayCollumnsConfiguration;

        float xMax = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.x]].MaxValue;
        float xMin = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.x]].MinValue;
        float yMax = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.y]].MaxValue;
        float yMin = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.y]].MinValue;
        float zMax = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.z]].MaxValue;
        float zMin = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.z]].MinValue;
        float intenMax = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.intensity]].MaxValue;
        float intenMin = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.intensity]].MinValue;
        float time_max = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.time]].MaxValue;
        float time_min = cloud_data.globalMetaData.columnMetaDataList[columns[(int) DataDims.time]].MinValue;
        float xRange = cloud_data.globalMetaData.columnMetaDataList[columns[(int)DataDims.x]].Range;
        float yRange = cloud_data.globalMetaData.columnMetaDataList[columns[(int)DataDims.y]].Range;
        float zRange = cloud_data.globalMetaData.columnMetaDataList[columns[(int)DataDims.z]].Range;
        // The largest axis range. It is used to compute box_scale, so for ranges (10, 5, 2) the
        // value is 10 and box_scale becomes (1, 0.5, 0.2).
        float max = Mathf.Max(xRange, yRange, zRange);
        // The center of the bounding box of the configured x, y and z columns.
        Vector3 offsetVector = new Vector3((xMin + xMax) / 2f, (yMin + yMax) / 2f, (zMin + zMax) / 2f);
        float normXMax = float.NegativeInfinity;
        float normXMin = float.PositiveInfinity;
        float normZMax = float.NegativeInfinity;
        float normZMin = float.PositiveInfinity;
        float normYMax = float.NegativeInfinity;
        float normYMin = float.PositiveInfinity;
        
        
        List<float> data_timeList = new List<float>();
        float[] time_temp = new float[point_count];
        cloud_data.columnData[columns[(int)DataDims.time]].CopyTo(time_temp, 0);
        // The distinct time values in ascending order; each position in this list is a frame
        // number.
        data_timeList = time_temp.Distinct().ToList();
        data_timeList.Sort();
        
        // Distinct guarantees unique keys, so Add cannot throw. For times 0.5, 0.1, 0.5, 0.3 the
        // list is [0.1, 0.3, 0.5], which maps the points to frames 2, 0, 2, 1.
        Dictionary<float, int> timeMapping = new Dictionary<float, int>();
        for (int i = 0; i < data_timeList.Count; i++)
        {
            timeMapping.Add(data_timeList[i], i);
        }

        for (int i = 0; i < point_count; i++)
        {
            point_positions[i] = new UnityEngine.Vector3(cloud_data.columnData[columns[(int) DataDims.x]][i],
                cloud_data.columnData[columns[(int) DataDims.y]][i],
                cloud_data.columnData[columns[(int) DataDims.z]][i]);
            point_trajectories[i] = cloud_data.columnData[columns[(int) DataDims.trajectory]][i];
            point_times[i] = cloud_data.columnData[columns[(int) DataDims.time]][i];
            indices[i] = i;
            // transform into a volume normed array
            normed_positions[i] = Diva.Utilities.Math.VolumeToLocalPosition(point_positions[i],
                this.V._volume_data._width, this.V._volume_data._height, this.V._volume_data._depth);
            // Here is where time is being map to the color mapping of the colormap
            point_colors[i] = new Color((point_times[i] - time_min) / (time_max - time_min),
                (point_times[i] - time_min) / time_max - time_min, (point_times[i] - time_min) / time_max - time_min, 1f);
            cloud_data.pointDataTable[i].position = point_positions[i];
            cloud_data.pointDataTable[i].normed_position = normed_positions[i];
            cloud_data.pointDataTable[i].intensity = point_intensities[i];
            cloud_data.pointDataTable[i].time = point_times[i];
            cloud_data.pointDataTable[i].frame = timeMapping[point_times[i]];
            cloud_data.pointDataTable[i].trajectory = point_trajectories[i];
            // The red channel is the time scaled into the range from 0 to 1. With a minimum of 0
            // and a maximum of 10, a time of 5 gives 0.5, which is used as the color index.
            cloud_data.pointDataTable[i]._color_index = point_colors[i].r;
            uv.Add(new Vector2(cloud_data.pointDataTable[i].size, 0f));
            // The second channel carries the point's own index, so the shader can tell points
            // apart.
            uv_1.Add(new Vector2(cloud_data.pointDataTable[i]._color_index, (float) i));

            cloud_data.pointDataTable[i].depth = point_positions[i].z;
            float selected_flag = 0f;
            float hidden_flag = 0f;
            if (cloud_data.pointMetaDataTable[i].isSelected)
            {
                selected_flag = 1f;
            }

            if (cloud_data.pointMetaDataTable[i].isHidden)
            {
                hidden_flag = 1f;
            }

            // Selection and hidden state are encoded as 0 or 1 so the shader can read them per
            // vertex.
            uv2.Add(new Vector2(selected_flag, hidden_flag));
            // Trajectory and frame travel together in the fourth UV set, which is the one the
            // shader uses to filter by frame.
            uv3.Add(new Vector2(cloud_data.pointDataTable[i].trajectory, cloud_data.pointDataTable[i].frame));
            // Tracks the bounds of the normalized positions, which are stored in the global
            // metadata after the loop.
            if (normXMax < normed_positions[i].x)
            {
                normXMax = normed_positions[i].x;
            }

            if (normXMin > normed_positions[i].x)
            {
                normXMin = normed_positions[i].x;
            }

            if (normZMax < normed_positions[i].z)
            {
                normZMax = normed_positions[i].z;
            }

            if (normZMin > normed_positions[i].z)
            {
                normZMin = normed_positions[i].z;
            }

            if (normYMax < normed_positions[i].y)
            {
                normYMax = normed_positions[i].y;
            }

            if (normYMin > normed_positions[i].y)
            {
                normYMin = normed_positions[i].y;
            }
        }

        cloud_data.globalMetaData.maxRange = max;
        cloud_data.globalMetaData.offsetVector = offsetVector;
        cloud_data.globalMetaData.normed_xMax = normXMax;
        cloud_data.globalMetaData.normed_xMin = normXMin;
        cloud_data.globalMetaData.normed_yMax = normYMax;
        cloud_data.globalMetaData.normed_yMin = normYMin;
        cloud_data.globalMetaData.normed_zMax = normZMax;
        cloud_data.globalMetaData.normed_zMin = normZMin;
        cloud_data.globalMetaData.timeList = data_timeList;
        // The whole time span is visible at first, from frame 0 to the last frame, and the time
        // limits are the matching entries of timeList.
        cloud_data.globalMetaData.lowerframeLimit = 0;
        cloud_data.globalMetaData.upperframeLimit = data_timeList.Count - 1;
        cloud_data.globalMetaData.lowertimeLimit =
            cloud_data.globalMetaData.timeList[(int) cloud_data.globalMetaData.lowerframeLimit];
        cloud_data.globalMetaData.uppertimeLimit =
            cloud_data.globalMetaData.timeList[(int) cloud_data.globalMetaData.upperframeLimit];
        Debug.Log("NormedXMIN" + normXMin);
        Debug.Log("NormedXMAX" + normXMax);
        Debug.Log("NormedYMIN" + normYMin);
        Debug.Log("NormedYMAX" + normYMax);
        Debug.Log("NormedZMIN" + normZMin);
        Debug.Log("NormedZMAX" + normZMax);
        // Gives the cloud a display label of the file name and point count, such as "data.csv -
        // 1200 points", or a generic label when no path is given.
        if (file_path == null)
        {
            cloud_data.globalMetaData.fileName = "Cloud - " + point_count + " points";
        }
        else
        {
            cloud_data.globalMetaData.fileName = Path.GetFileName(file_path) + " - " + point_count + " points";
        }

        cloud_data.globalMetaData.box_scale = new Vector3(xRange, yRange, zRange) / max;
        cloud_data.globalMetaData.colormapName = "autumn";
        cloud_data.globalMetaData.colormapReversed = false;
        cloud_data.globalMetaData.point_size = 0.1f;
        cloud_data.globalMetaData.scale = Vector3.one;
        cloud_data.InitGlobalCloudConstant(xMax, xMin, yMax, yMin, zMax, zMin, intenMax, intenMin, time_max, time_min,
            10000000f, 0f);
        LoadCloudMesh(cloud_data, normed_positions, indices, uv.ToArray(), uv_1.ToArray(), uv2.ToArray(), uv3.ToArray());
    }

    private void LoadCloudMesh(CloudData root, Vector3[] vertices, int[] indices,
        Vector2[] uv0Array, Vector2[] uv1Array, Vector2[] uv2Array, Vector2[] uv3Array)
    {
        // Builds a new material for each cloud from the sprite shader, which is looked up by name,
        // together with the sprite and colormap textures.
        Material material = new UnityEngine.Material(UnityEngine.Shader.Find("ViSP/Sprite Shader"));
        material.SetTexture("_SpriteTex", (Texture)this._sprite_texture);
        material.SetTexture("_ColorTex", (Texture)this._color_texture);
        // The time limits are passed as frame indices, so they match the frame values stored in
        // the fourth UV set.
        material.SetFloat("UpperTimeLimit", root.globalMetaData.upperframeLimit);
        material.SetFloat("LowerTimeLimit", root.globalMetaData.lowerframeLimit);
        material.SetFloat("Size", 0.004f);
        material.SetFloat("CurrentFrame", this.V._volume_data._current_frame);
        root.gameObject.GetComponent<MeshRenderer>().material = material;
        Mesh mesh = new Mesh();
        // 32-bit indices are needed because the default 16-bit format cannot address more than
        // 65535 vertices.
        mesh.indexFormat = IndexFormat.UInt32;
        mesh.vertices = vertices;
        mesh.uv = uv0Array;
        // The UV arrays move up one slot: uv1Array goes into uv2, uv2Array into uv3 and uv3Array
        // into uv4.
        mesh.uv2 = uv1Array;
        mesh.uv3 = uv2Array;
        mesh.uv4 = uv3Array;
        // Point topology with indices 0 to n-1 draws each vertex once as a single point.
        mesh.SetIndices(indices, MeshTopology.Points, 0);
        root.GetComponent<MeshFilter>().mesh = mesh;
        root.transform.parent.position = Vector3.zero;

        // This keyword is set globally, so it affects every material that uses the shader, not
        // just this one.
        UnityEngine.Shader.EnableKeyword("FREE_SELECTION");

        // sets the parent to a proper one
        // created to allow CloudPoint be an empty object with unified rotation and scale
        root.gameObject.transform.parent.SetParent(this.parent.transform, false);

        // Hands the finished cloud to the trajectory manager, which needs the populated
        // pointDataTable to draw the trajectories.
        TrajectoriesManager.instance.data = root;
        TrajectoriesManager.instance.DisplayTrajectories();
    }
}
