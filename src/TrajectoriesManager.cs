using System;
using System.Collections.Generic;
using Diva.Volume;
using UnityEngine;
using VolumeTable;

/// <summary>
/// Holds the point cloud that CloudTrajectoryLoader built last, its time-step range, point size and the
/// trajectories selected in it. A change of the selection is shown and announced (OnTrajectorySelection) at the
/// next Update, once the VR tool has stored the volume's handle in _render_resource_handle_DIVA.
/// </summary>
public class TrajectoriesManager : MonoBehaviour
{
    /// <summary>
    /// A point is hit within this share of the volume's largest side around the controller.
    /// </summary>
    private const float SELECTION_RADIUS = 0.02f;

    public static TrajectoriesManager instance;
    public RenderResourceHandle _render_resource_handle_DIVA;
    public event Action<HashSet<float>> OnTrajectorySelection;

    private CloudData _data;
    private HashSet<float> _selected_trajectories = new HashSet<float>();
    private bool _selection_changed;

    /// <summary>
    /// A new cloud starts with no trajectory selected; a selection that it clears is announced, for the export too.
    /// </summary>
    public CloudData data
    {
        get { return _data; }
        set { _data = value; _selection_changed |= _selected_trajectories.Count > 0; _selected_trajectories.Clear(); }
    }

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

    void Update()
    {
        if (_selection_changed)
        {
            _selection_changed = false;
            DisplayTrajectories();
            OnTrajectorySelection?.Invoke(new HashSet<float>(_selected_trajectories));
        }
    }

    /// <summary>
    /// Flags the points of the selected trajectories, and hides those outside the time-step range, in the
    /// mesh channel where the loader put the selected and hidden flags.
    /// </summary>
    public void DisplayTrajectories()
    {
        Vector2[] flags = new Vector2[_data.pointDataTable.Count];
        for (int i = 0; i < flags.Length; i++)
        {
            PointData point = _data.pointDataTable[i];
            PointMetaData meta = _data.pointMetaDataTable[i];
            meta.isSelected = _selected_trajectories.Contains(point.trajectory);
            meta.isHidden = point.frame < _data.globalMetaData.lowerframeLimit || point.frame > _data.globalMetaData.upperframeLimit;
            flags[i] = new Vector2(meta.isSelected ? 1f : 0f, meta.isHidden ? 1f : 0f);
        }
        _data.GetComponent<MeshFilter>().mesh.uv3 = flags;
    }

    /// <summary>
    /// Selects the trajectory of the shown point nearest to the position (in voxels), if one is hit.
    /// </summary>
    public void SelectPoint(Vector3 volume_position, float max_dimension)
    {
        PointData nearest = null;
        foreach (PointData point in Hits(volume_position, max_dimension))
        {
            if (nearest == null || Vector3.Distance(point.position, volume_position) < Vector3.Distance(nearest.position, volume_position))
            {
                nearest = point;
            }
        }
        if (nearest != null)
        {
            _selection_changed |= _selected_trajectories.Add(nearest.trajectory);
        }
    }

    /// <summary>
    /// Unselects the trajectories of all the shown points hit around the position (in voxels).
    /// </summary>
    public void UnselectPoints(Vector3 volume_position, float max_dimension)
    {
        foreach (PointData point in Hits(volume_position, max_dimension))
        {
            _selection_changed |= _selected_trajectories.Remove(point.trajectory);
        }
    }

    /// <summary>
    /// For the sprite shader's free selection around the controller.
    /// </summary>
    public void UpdateControllerPosition(Vector3 world_position)
    {
        _data?.GetComponent<MeshRenderer>().material.SetVector("ControllerPosition", world_position);
    }

    /// <summary>
    /// Shows the frames from lower_frame to upper_frame (the trajectory panel's time-step range).
    /// </summary>
    public void SetTimeStep(float lower_frame, float upper_frame)
    {
        if (_data == null)
        {
            return; // no point cloud opened yet
        }
        CloudGlobalMetaData meta = _data.globalMetaData;
        meta.lowerframeLimit = lower_frame;
        meta.upperframeLimit = upper_frame;
        meta.lowertimeLimit = meta.timeList[(int)lower_frame];
        meta.uppertimeLimit = meta.timeList[(int)upper_frame];
        Material material = _data.GetComponent<MeshRenderer>().material;
        material.SetFloat("LowerTimeLimit", lower_frame);
        material.SetFloat("UpperTimeLimit", upper_frame);
        DisplayTrajectories();
    }

    public void SetPointSize(float size)
    {
        if (_data == null)
        {
            return;
        }
        _data.globalMetaData.point_size = size;
        _data.GetComponent<MeshRenderer>().material.SetFloat("Size", size);
    }

    private IEnumerable<PointData> Hits(Vector3 volume_position, float max_dimension)
    {
        if (_data == null)
        {
            yield break;
        }
        foreach (PointData point in _data.pointDataTable.Values)
        {
            if (!_data.pointMetaDataTable[point.id].isHidden && Vector3.Distance(point.position, volume_position) <= SELECTION_RADIUS * max_dimension)
            {
                yield return point;
            }
        }
    }
}
