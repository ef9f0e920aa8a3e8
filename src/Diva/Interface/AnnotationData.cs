/*
 * Defines an empty base type, AnnotationData, and per-widget subclasses that carry each widget's
 * annotation or display state as public fields with no behaviour. Several subclasses declare no
 * fields at all and serve only as distinct types. InformationData holds image and study metadata
 * as text. CounterData, RulerData and VolumetryData are the only ones marked serializable, and
 * most of the others hold arrays of positions, rotations, paths or textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Diva.Scene;

namespace Diva.Interface
{
	public class AnnotationData
	{

	}

	public class InformationData : AnnotationData
	{
		/// <summary>
		/// Every metadata field starts as an empty string, so an entry that is never filled reads
		/// as "" rather than null.
		/// </summary>
		public string _file_name = "";
		public string _directory = "";
		public string _dimensions = ""; 
		public string _bit_depth = ""; 
		public string _channels = "";
		public string _frames = "";
		public string _patient_id = "";
		public string _patient_name = ""; 
		public string _patient_age = ""; 
		public string _patient_sex = "";
		public string _patient_height = "";
		public string _patient_weight = "";
		public string _date = "";
		public string _study_description = "";
		public string _institution = "";
		public string _modality = "";
		public string _manufacturer = "";
		public string _field_strength = "";
		public string _protocol = "";
		public string _sequence_name = ""; 
		public string _pixel_dimensions = "";
		public string _physical_dimensions = ""; 
		public string _contrast_agent = ""; 
		public string _patient_position = ""; 
		public string _body_part_examined = ""; 
		public string _heart_rate = "";
		public string _series_description = ""; 
		public string _series_number = ""; 
		public string _scanning_sequence = ""; 
		public string _scan_options = ""; 
		public string _sequence_variant = ""; 
		public string _acquisition_number = "";
		public string _repetition_time = ""; 
		public string _echo_time = ""; 
		public string _flip_angle = "";
	}

	/// <summary>
	/// Only this class, RulerData and VolumetryData carry the [System.Serializable] attribute.
	/// </summary>
	[System.Serializable]
	public class CounterData : AnnotationData
	{
		public Vector3[][] _counts;
	}

	[System.Serializable]
	public class RulerData : AnnotationData
	{
		public Vector3[][] _rulers;
	}

	[System.Serializable]
	public class VolumetryData : AnnotationData
	{
		public Vector4[][] _volumetries;
	}

	public class SelectorData : AnnotationData
	{
		public Vector3[][] _volume_positions;
	}

	public class PlayerData : AnnotationData
	{
		public uint _number_of_frames;
		/// <summary>
		/// Starts at frame 0; nothing here bounds it against _number_of_frames.
		/// </summary>
		public uint _current_frame = 0;
	}

	public class ParametersData : AnnotationData
	{
	}

	public class SplineData : AnnotationData
	{
		public Quaternion[] _local_rotations;
		public Vector3[] _volume_positions;
	}

	public class VoxelLearningData : AnnotationData
	{
	}

	public class PointCloudTrajectoryData : AnnotationData
	{
		public List<float> _trajectory_id_list;
	}

	public class ProfilerData : AnnotationData
	{

	}

	public class ScreenCaptureData : AnnotationData
	{
		public string[] _file_paths;
		public Texture2D[] _capture_textures;
	}

	public class TaggerData : AnnotationData
	{
		/// <summary>
		/// Integer positions, unlike the float Vector3 positions in SelectorData.
		/// </summary>
		public Vector3Int[][] _volume_positions;
	}

	public class TransferFunction2FData : AnnotationData
	{
	}

	public class TransferFunctionData : AnnotationData
	{
	}

	public class FiltersData : AnnotationData
	{
	}

}
