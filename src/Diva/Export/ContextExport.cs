/*
 * Saves per-volume rendering settings and annotations as JSON files, loads them back with count
 * and range checks, and writes CSV tables and an HTML report built from the same data. Every
 * default path comes from GetExportPath: the Export folder under the application's persistent data
 * directory, then the source file name without extension, then the volume's _md5 value. Each save
 * method uses that default, after CheckExportPath creates the folder, unless the caller passes its
 * own path. Each load method checks the file, reads it whole, parses it with JsonUtility and
 * reports problems as an ExportStatus value instead of throwing. The transfer function loads
 * validate every entry before they touch the caller's arrays, while the measurement loads fill
 * their output as they go and can stop part way. SaveTagger hands its JSON to a background
 * WritingThread; every other write finishes before its method returns.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using System;
using System.Globalization;
using Diva.Utilities;
using Diva.Volume;
using Diva.Scene.Measure.Ruler;
using Diva.Scene.Measure.Counter;
using Diva.Scene.Measure.Volumetry;
using Diva.Scene.Interact.Selector;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Film.Spline;
using Diva.Scene.View;
using Diva.Scene.View.Clipper;
using Diva.Interface;
using Diva.Scene.Measure;

namespace Diva.Export {
    /// <summary>
    /// Apart from the tagger writer, the class keeps no state tied to one volume: each method
    /// builds its paths from the VolumeData it is given, so one instance can serve any number of
    /// volumes.
    /// </summary>
    internal class ContextExport {

        /// <summary>
        /// The writer most recently started by SaveTagger. The next SaveTagger stops it before
        /// starting a new one, so at most one tagger write is in progress from this instance.
        /// </summary>
        private WritingThread _writing_thread;

        /// <summary>
        /// _base_path is Application.persistentDataPath and _export_path is that path plus
        /// "/Export". Every per-volume folder is created beneath _export_path.
        /// </summary>
        private string _base_path, _export_path;

        // Transfer Function
        private const string _transfer_function_filename = "transfer_function.json";

        // Transfer Function 2F
        private const string _transfer_function_2f_filename = "transfer_function_2f.json";

        // Visualization Parameters
        private const string _visualization_parameters_filename = "visualization_parameters.json";

        // Ruler
        private const string _ruler_segments_filename = "ruler.json";

        // Spline
        private const string _spline_filename = "spline.json";

        // Counter
        private const string _counter_filename = "counter.json";

        // Volumetry
        private const string _volumetry_filename = "volumetry.json";

        // Tagger
        private const string _feature_tags_filename = "tagger.json";

        // Capture
        private const string _screen_capture_filename = "screen_captures.json";

        // Cropper
        private const string _convex_hull_filename = "cropper.json";

        // Clipper
        private const string _clipper_planes_filename = "clipper.json";

        // Selector
        private const string _selector_filename = "selector.json";

        /// <summary>
        /// Written by SaveHTMLResults into the per-volume folder, next to the screen capture PNG
        /// files that the page refers to by file name.
        /// </summary>
        private const string _results_html_filename = "results.html";

        /// <summary>
        /// Creates only the shared Export root. The per-volume subfolder is created later by
        /// CheckExportPath, and only when a save method uses its default path.
        /// </summary>
        public ContextExport() {
            _base_path = Application.persistentDataPath;
            _export_path = _base_path + "/Export";
            if (!Directory.Exists(_export_path)) {
                Directory.CreateDirectory(_export_path);
            }
        }

        #region Transfer Function

        /// <summary>
        /// Writes one TransferFunction1D entry per channel, wrapped in TransferFunction1DArray,
        /// because JsonUtility cannot serialize a bare array as the top-level value. With an empty
        /// save_path, the per-volume folder is created and the default file is used. Otherwise the
        /// caller's path is used as given and no folder is created. transfer_function and alphas
        /// must each hold at least number_of_channels entries. For example, 3 channels give entries
        /// for channels 0, 1 and 2, in that order, which is the order LoadTransferFunction
        /// requires.
        /// </summary>
        public ExportStatus SaveTransferFunction(VolumeData volume_data, uint number_of_channels, TransferFunction[] transfer_function, float[] alphas, string save_path = "") {
            string transfer_function_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                transfer_function_path = GetTransferFunctionPath(volume_data);
            }
            else {
                transfer_function_path = save_path;
            }
            // Only 1 to 4 channels are accepted. The check runs before the StreamWriter is opened,
            // so a rejected call leaves any existing file untouched, though the default-path
            // branch has already created the folder.
            if (number_of_channels == 0 || number_of_channels > 4) {
                return ExportStatus.INVALID_NUMBER_OF_CHANNELS;
            }
            // The second argument false replaces the previous file rather than appending to it.
            StreamWriter writer = new StreamWriter(transfer_function_path, false);

            TransferFunction1DArray tf_array = new TransferFunction1DArray();
            tf_array._transfer_function_1d = new TransferFunction1D[number_of_channels];
            for (uint channel = 0; channel < number_of_channels; channel++) {
                // The loop index is stored as the channel number of each entry.
                // LoadTransferFunction later compares that number with the entry's position.
                TransferFunction1D tf = TransferFunction1D.FromTransferFunction(channel, transfer_function[channel], alphas[channel]);
                tf_array._transfer_function_1d[channel] = tf;
            }
            string json_transfer_function = JsonUtility.ToJson(tf_array);
            writer.WriteLine(json_transfer_function);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// The bounds are inclusive: 0 and 256 pass, while -0.1 and 256.5 fail. Both the 1D and the
        /// 2F validators use this for every control point's iso value.
        /// </summary>
        private bool IsOutOfIsoValueRange(float v) {
            return v < 0 || v > 256;
        }

        /// <summary>
        /// This is an inclusive 0..1 range, used for colour components, alpha values and the
        /// per-channel alpha.
        /// </summary>
        private bool IsOutOfRange(float v) {
            return v < 0 || v > 1;
        }

        /// <summary>
        /// Rejects the entry at the first failed rule. Both point counts must be 1 to 16 and equal
        /// to their array lengths, the channel alpha must be in 0..1, every emission point needs an
        /// iso value in 0..256 and r, g, b in 0..1, and every absorption point needs an iso value
        /// in 0..256 and alpha in 0..1. LoadTransferFunction already requires at least 2 points of
        /// each kind before calling this, so the lower bound of 1 here never decides the result on
        /// that path.
        /// </summary>
        private bool AreTransferFunctionValuesValid(TransferFunction1D transfer_function) {
            int n_emission = transfer_function._emission_points.Length;
            int n_absorption = transfer_function._absorption_points.Length;
            if (transfer_function._number_of_emission_points <= 0 ||
                transfer_function._number_of_emission_points > 16 ||
                transfer_function._number_of_emission_points != n_emission ||
                transfer_function._number_of_absorption_points <= 0 ||
                transfer_function._number_of_absorption_points > 16 ||
                transfer_function._number_of_absorption_points != n_absorption) {
                return false;
            }
            if (IsOutOfRange(transfer_function._alpha)) {
                return false;
            }
            for (int i = 0; i < n_emission; i++) {
                TransferFunction1D.EmissionControlPoint tmp_em = transfer_function._emission_points[i];
                if (IsOutOfIsoValueRange(tmp_em._iso_value) || IsOutOfRange(tmp_em._r) || IsOutOfRange(tmp_em._g) || IsOutOfRange(tmp_em._b)) {
                    return false;
                }
            }
            for (int i = 0; i < n_absorption; i++) {
                TransferFunction1D.AbsorptionControlPoint tmp_abs = transfer_function._absorption_points[i];
                if (IsOutOfIsoValueRange(tmp_abs._iso_value) || IsOutOfRange(tmp_abs._alpha)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the JSON written by SaveTransferFunction and copies it into out_tf and out_alphas
        /// only after every entry has passed validation, so an INVALID_FILE result leaves both
        /// arrays unchanged. The file must hold exactly number_of_channels entries, between 1 and
        /// 4. Entry i must carry channel number i, and each entry needs 2 to 16 emission and
        /// absorption points. For example, a file with 2 entries read with number_of_channels 3
        /// fails at the count comparison. out_tf and out_alphas must already have at least that
        /// many slots, because they are written by index.
        /// </summary>
        public ExportStatus LoadTransferFunction(VolumeData volume_data, uint number_of_channels, ref TransferFunction[] out_tf, ref float[] out_alphas, string path = "") {
            if (path == "") {
                path = GetTransferFunctionPath(volume_data);
            }
            // The existence check covers the usual missing-file case. The try block below still
            // maps the file disappearing, or its folder being missing, while the reader opens to
            // the same FILE_DOES_NOT_EXIST result.
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_transfer_function = reader.ReadToEnd();
            reader.Close();
            // The non-generic FromJson returns object, so the result is cast with as.
            TransferFunction1DArray tf_array = JsonUtility.FromJson(json_transfer_function, typeof(TransferFunction1DArray)) as TransferFunction1DArray;
            int tf_array_size = tf_array._transfer_function_1d.Length;
            // Accepts 1 to 4 entries, the same channel range SaveTransferFunction accepts.
            if (tf_array_size <= 0 || tf_array_size > 4) {
                Debug.Log(ExportStatus.INVALID_FILE);
                return ExportStatus.INVALID_FILE;
            }
            if (tf_array_size != number_of_channels) {
                Debug.Log(ExportStatus.INVALID_FILE);
                return ExportStatus.INVALID_FILE;
            }
            for (int i = 0; i < tf_array_size; i++) {
                TransferFunction1D transfer_function_1d = tf_array._transfer_function_1d[i];
                // Entries must be in channel order: with three entries, their channel fields must
                // read 0, 1 and 2.
                if (transfer_function_1d._channel != i) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
                int n_emission = transfer_function_1d._emission_points.Length;
                
                int n_absorption = transfer_function_1d._absorption_points.Length;
                // The stored point counts must agree with the actual array lengths. A file where
                // _number_of_emission_points says 4 but holds 3 points is rejected here.
                if (n_emission != transfer_function_1d._number_of_emission_points ||
                    transfer_function_1d._absorption_points.Length != transfer_function_1d._number_of_absorption_points) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
                // Loading requires at least 2 points per curve, which is stricter than the 1-point
                // minimum in AreTransferFunctionValuesValid.
                if (n_emission < 2 || n_emission > 16 ||
                    transfer_function_1d._number_of_emission_points < 2 || transfer_function_1d._number_of_emission_points > 16) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
                if (n_absorption < 2 || n_absorption > 16 ||
                    transfer_function_1d._number_of_absorption_points < 2 || transfer_function_1d._number_of_absorption_points > 16) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
                if (!AreTransferFunctionValuesValid(transfer_function_1d)) { 
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
            }
            // This step is reached only when every entry has passed, so a bad channel never leaves
            // the outputs half updated.
            for (int i = 0; i < tf_array_size; i++) {
                TransferFunction1D.ToTransferFunction(tf_array._transfer_function_1d[i], ref out_tf[i], ref out_alphas[i]);
            }
            return ExportStatus.SUCCESS;
        }

        #endregion Transfer Function        

        #region Transfer Function 2F

        /// <summary>
        /// Saves only blobs whose _active flag is set. They are counted first so the array has no
        /// empty slots. Each saved entry receives the blob's original index i, while j packs the
        /// entries together. For example, with five blobs of which 0 and 3 are active, the array
        /// has two entries holding indices 0 and 3. With no active blobs, an empty array is
        /// written, and LoadTransferFunction2F rejects an empty array.
        /// </summary>
        public ExportStatus SaveTransferFunction2F(VolumeData volume_data, Blob[] blobs, string save_path = "") {
            string transfer_function_2f_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                transfer_function_2f_path = GetTransferFunction2FPath(volume_data);
            }
            else {
                transfer_function_2f_path = save_path;
            }
            int n_active_blobs = 0;
            for (int i = 0; i < blobs.Length; i++) {
                n_active_blobs += blobs[i]._active ? 1 : 0;
            }

            StreamWriter writer = new StreamWriter(transfer_function_2f_path, false);

            TransferFunction2FArray tf_array = new TransferFunction2FArray();
            tf_array._transfer_function_2f = new TransferFunction2F[n_active_blobs];
            uint j = 0;
            for (uint i = 0; i < blobs.Length; i++) {
                if (blobs[i]._active) {
                    TransferFunction2F tf_2f = TransferFunction2F.FromTransferFunction2F(i, blobs[i]);
                    tf_array._transfer_function_2f[j++] = tf_2f;
                }
            }
            string json_transfer_function = JsonUtility.ToJson(tf_array);
            writer.WriteLine(json_transfer_function);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Accepts 1 to 15 entries, since 16 or more is rejected. It validates all of them before
        /// converting any, then fills out_blobs[0..n-1] in file order. out_blobs must therefore
        /// have at least as many slots as the file has entries.
        /// </summary>
        public ExportStatus LoadTransferFunction2F(VolumeData volume_data, ref Blob[] out_blobs, string path = "") {
            if (path == "") {
                path = GetTransferFunction2FPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_transfer_function = reader.ReadToEnd();
            reader.Close();
            TransferFunction2FArray tf_array = JsonUtility.FromJson(json_transfer_function, typeof(TransferFunction2FArray)) as TransferFunction2FArray;
            int tf_array_size = tf_array._transfer_function_2f.Length;
            // This failure, unlike the per-entry failures below, is returned without a Debug.Log
            // message.
            if (tf_array_size <= 0 || tf_array_size >= 16) {
                return ExportStatus.INVALID_FILE;
            }
            for (int i = 0; i < tf_array_size; i++) {
                TransferFunction2F transfer_function_2f = tf_array._transfer_function_2f[i];
                int n_emission = transfer_function_2f._emission_points.Length;
                if (n_emission != transfer_function_2f._number_of_emission_points) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
                // Each 2F entry needs 2 to 16 emission points. There are no absorption points to
                // check in this format.
                if (n_emission < 2 || n_emission > 16 ||
                    transfer_function_2f._number_of_emission_points < 2 || transfer_function_2f._number_of_emission_points > 16) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
                if (!AreTransferFunction2FValuesValid(transfer_function_2f)) {
                    Debug.Log(ExportStatus.INVALID_FILE);
                    return ExportStatus.INVALID_FILE;
                }
            }

            for (int i = 0; i < tf_array_size; i++) {
                TransferFunction2F.ToTransferFunction2F(tf_array._transfer_function_2f[i], ref out_blobs[i]);
            }
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Works like the 1D validator but covers only emission points: the count must be 1 to 16
        /// and equal the array length, the iso value must be in 0..256, and r, g, b must be in
        /// 0..1.
        /// </summary>
        private bool AreTransferFunction2FValuesValid(TransferFunction2F transfer_function_2f) {
            int n_emission = transfer_function_2f._emission_points.Length;
            if (transfer_function_2f._number_of_emission_points <= 0 ||
                transfer_function_2f._number_of_emission_points > 16 ||
                transfer_function_2f._number_of_emission_points != n_emission) {
                return false;
            }
            for (int i = 0; i < n_emission; i++) {
                TransferFunction2F.EmissionControlPoint tmp_em = transfer_function_2f._emission_points[i];
                if (IsOutOfIsoValueRange(tmp_em._iso_value) || IsOutOfRange(tmp_em._r) || IsOutOfRange(tmp_em._g) || IsOutOfRange(tmp_em._b)) {
                    return false;
                }
            }
            return true;
        }

        #endregion Transfer Function 2F

        #region Visualization Parameters

        /// <summary>
        /// A single object is serialized directly, with no wrapper array, so its fields appear at
        /// the top level of the JSON.
        /// </summary>
        public ExportStatus SaveVisualizationParameters(VolumeData volume_data, VisualizationParameters visualization_parameters, string save_path = "") {
            string visualization_parameters_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                visualization_parameters_path = GetVisualizationParametersPath(volume_data);
            }
            else {
                visualization_parameters_path = save_path;
            }
            StreamWriter writer = new StreamWriter(visualization_parameters_path, false);
            string json_visualization_parameters = JsonUtility.ToJson(visualization_parameters);
            writer.WriteLine(json_visualization_parameters);
            writer.Close();
            return ExportStatus.SUCCESS;
        }


        /// <summary>
        /// Assigns the parsed object to the caller's reference before validating it. On
        /// INVALID_FILE the caller therefore already holds the rejected values and should not apply
        /// them.
        /// </summary>
        public ExportStatus LoadVisualizationParameters(VolumeData volume_data, ref VisualizationParameters visualization_parameters, string path = "") {
            if (path == "") {
                path = GetVisualizationParametersPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_visualization_parameters = reader.ReadToEnd();
            reader.Close();
            visualization_parameters = JsonUtility.FromJson(json_visualization_parameters, typeof(VisualizationParameters)) as VisualizationParameters;
            if (!AreVisualizationParametersValid(visualization_parameters)) {
                return ExportStatus.INVALID_FILE;
            }
            return ExportStatus.SUCCESS;
        }
        /// <summary>
        /// All bounds are inclusive. Each scale value, including _scale_factor, must be 0.1 to 10,
        /// _ambient and _diffuse must be 0 to 1, and _steps must be 10 to 1000. For example, _steps
        /// of 5 or a _scale_y of 0.05 returns false. The method is public, so it can check
        /// parameters that did not come from a file.
        /// </summary>
        public bool AreVisualizationParametersValid(VisualizationParameters visualization_parameters) {
            if (visualization_parameters._scale_x < 0.1f || visualization_parameters._scale_x > 10) {
                return false;
            }
            if (visualization_parameters._scale_y < 0.1f || visualization_parameters._scale_y > 10) {
                return false;
            }
            if (visualization_parameters._scale_z < 0.1f || visualization_parameters._scale_z > 10) {
                return false;
            }
            if (visualization_parameters._scale_factor < 0.1f || visualization_parameters._scale_factor > 10) {
                return false;
            }
            if (visualization_parameters._ambient < 0 || visualization_parameters._ambient > 1) {
                return false;
            }
            if (visualization_parameters._diffuse < 0 || visualization_parameters._diffuse > 1) {
                return false;
            }
            if (visualization_parameters._steps < 10 || visualization_parameters._steps > 1000) {
                return false;
            }
            return true;
        }
        #endregion Visualization Parameters

        #region Ruler

        /// <summary>
        /// One RulerParameters entry is written per segment, tagged with its array index, inside
        /// RulerSegmentArray so JsonUtility can serialize the list.
        /// </summary>
        public ExportStatus SaveRuler(VolumeData volume_data, RulerSegment[] segments, string save_path = "") {
            string ruler_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                ruler_path = GetRulerPath(volume_data);
            }
            else {
                ruler_path = save_path;
            }
            StreamWriter writer = new StreamWriter(ruler_path, false);
            RulerSegmentArray ruler_segment_array = new RulerSegmentArray();
            ruler_segment_array._ruler_parameters = new RulerParameters[segments.Length];
            for (int i = 0; i < segments.Length; i++) {
                RulerParameters ruler = RulerParameters.FromSegment(i, segments[i]);
                ruler_segment_array._ruler_parameters[i] = ruler;
            }

            string json_ruler_array = JsonUtility.ToJson(ruler_segment_array);
            writer.WriteLine(json_ruler_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Rebuilds a jagged array of volume positions, one inner array per saved ruler. Each point
        /// is checked with ValidVolumePosition against the volume's width, height and depth. The
        /// first point that fails returns INVALID_DATA. At that moment volume_positions has already
        /// been replaced and is only partly filled. Any null array or list in the parsed data
        /// causes a NullReferenceException, which is reported as INVALID_FILE.
        /// </summary>
        public ExportStatus LoadRuler(VolumeData volume_data, ref Vector3[][] volume_positions, string path = "") {
            if (path == "") {
                path = GetRulerPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_ruler_array = reader.ReadToEnd();
            reader.Close();
            RulerSegmentArray ruler_segment_array = JsonUtility.FromJson<RulerSegmentArray>(json_ruler_array);
            try {
                volume_positions = new Vector3[ruler_segment_array._ruler_parameters.Length][];
                for (int i = 0; i < ruler_segment_array._ruler_parameters.Length; i++) {
                    volume_positions[i] = new Vector3[ruler_segment_array._ruler_parameters[i]._volume_positions.Count];
                    for (int j = 0; j < ruler_segment_array._ruler_parameters[i]._volume_positions.Count; j++) {
                        Vector3 p = ruler_segment_array._ruler_parameters[i]._volume_positions[j];
                        if (Utilities.Math.ValidVolumePosition(p, volume_data._width, volume_data._height, volume_data._depth)) {
                            volume_positions[i][j] = p;
                        }
                        else {
                            return ExportStatus.INVALID_DATA;
                        }
                    }
                }
            }
            catch (NullReferenceException) {
                return ExportStatus.INVALID_FILE;
            }
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Writes a CSV file with one row per ruler point. The first column is the 1-based ruler
        /// number, and the coordinates are voxel indices multiplied by the per-axis voxel size. For
        /// example, x = 10 with _voxel_size_x 0.5 is written as 5. The en-US culture keeps '.' as
        /// the decimal separator so that commas only separate columns. An empty rulers array
        /// returns EXPORT_FAILED without creating the file, while a ruler with no points simply
        /// adds no rows.
        /// </summary>
        public ExportStatus ExportRuler(VolumeData volume_data, RulerSegment[] rulers, string export_path) {
            if (rulers.Length != 0) {
                using (StreamWriter sw = new StreamWriter(export_path)) {
                    sw.WriteLine("#,X,Y,Z");
                    for (int i = 0; i < rulers.Length; i++) {
                        for (int j = 0; j < rulers[i]._volume_positions.Count; j++) {
                            string row = "";
                            Vector3 scaled = new Vector3(volume_data._voxel_size_x * rulers[i]._volume_positions[j].x,
                                volume_data._voxel_size_y * rulers[i]._volume_positions[j].y,
                                volume_data._voxel_size_z * rulers[i]._volume_positions[j].z);
                            row = (i + 1).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.x.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.z.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                            sw.WriteLine(row);
                            // Flushing after every row puts each row in the file as soon as it is
                            // written, rather than only when the writer is disposed.
                            sw.Flush();
                        }
                    }
                }
                return ExportStatus.SUCCESS;
            }
            return ExportStatus.EXPORT_FAILED;
        }
        #endregion Ruler

        #region Spline

        /// <summary>
        /// Saves a single spline rather than an array. The SplineParameters created in the
        /// initializer is replaced straight away by the one built from the segment.
        /// </summary>
        public ExportStatus SaveSpline(VolumeData volume_data, SplineSegment segments, string save_path = "") {
            string spline_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                spline_path = GetSplinePath(volume_data);
            }
            else {
                spline_path = save_path;
            }

            StreamWriter writer = new StreamWriter(spline_path, false);
            SplineSegmentArray spline_array = new SplineSegmentArray() { _spline_parameters = new SplineParameters() };
            var par = SplineParameters.FromSegment(segments);
            spline_array._spline_parameters = par;
            string json_spline = JsonUtility.ToJson(spline_array);
            writer.WriteLine(json_spline);
            writer.Close();
            return ExportStatus.SUCCESS;

        }

        /// <summary>
        /// Copies the saved local positions and rotations into new arrays. The loop runs over the
        /// position count and reads the rotation with the same index, so the two saved lists are
        /// expected to have equal length. Unlike the ruler and counter loads, these positions are
        /// not checked against the volume bounds. A null list in the parsed data is reported as
        /// INVALID_FILE.
        /// </summary>
        public ExportStatus LoadSpline(VolumeData volume_data, ref Vector3[] local_positions, ref Quaternion[] local_rotations, string path = "") {
            if (path == "") {
                path = GetSplinePath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_spline = reader.ReadToEnd();
            reader.Close();
            SplineSegmentArray spline_array = JsonUtility.FromJson<SplineSegmentArray>(json_spline);
            try {
                local_positions = new Vector3[spline_array._spline_parameters._local_positions.Count];
                local_rotations = new Quaternion[spline_array._spline_parameters._local_rotations.Count];
                for (int i = 0; i < spline_array._spline_parameters._local_positions.Count; i++) {

                    local_positions[i] = spline_array._spline_parameters._local_positions[i];
                    local_rotations[i] = spline_array._spline_parameters._local_rotations[i];
                }
            }
            catch (NullReferenceException) {
                return ExportStatus.INVALID_FILE;
            }

            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Writes one CSV row per spline point: a 1-based index, the position scaled by voxel size,
        /// and the Euler angles of the matching local rotation. Unity's eulerAngles returns degrees
        /// in the 0 to 360 range. _local_rotations must have an entry for each position index. A
        /// spline with no points returns EXPORT_FAILED and no file is created.
        /// </summary>
        public ExportStatus ExportSpline(VolumeData volume_data, SplineSegment spline, string export_path) {
            if (spline._volume_positions.Count > 0) {
                using (StreamWriter sw = new StreamWriter(export_path)) {
                    sw.WriteLine("#,X,Y,Z,Rx,Ry,Rz");
                    for (int i = 0; i < spline._volume_positions.Count; i++) {
                        string row = "";
                        Vector3 scaled = new Vector3(volume_data._voxel_size_x * spline._volume_positions[i].x,
                            volume_data._voxel_size_y * spline._volume_positions[i].y,
                            volume_data._voxel_size_z * spline._volume_positions[i].z);
                        Quaternion rotation = spline._local_rotations[i];
                        row = (i + 1).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.x.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.z.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            rotation.eulerAngles.x.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            rotation.eulerAngles.y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            rotation.eulerAngles.z.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                        sw.WriteLine(row);
                        sw.Flush();
                    }
                }

                return ExportStatus.SUCCESS;
            }
            return ExportStatus.EXPORT_FAILED;
        }

        #endregion Spline

        #region Counter

        /// <summary>
        /// Each Count group becomes one CounterParameters entry tagged with its index, following
        /// the same wrapper pattern as SaveRuler.
        /// </summary>
        public ExportStatus SaveCounter(VolumeData volume_data, Count[] counts, string save_path = "") {
            string counter_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                counter_path = GetCounterPath(volume_data);
            }
            else {
                counter_path = save_path;
            }
            StreamWriter writer = new StreamWriter(counter_path, false);
            CounterArray counter_array = new CounterArray();
            counter_array._counter_parameters = new CounterParameters[counts.Length];
            for (int i = 0; i < counts.Length; i++) {
                CounterParameters counter = CounterParameters.FromCount(i, counts[i]);
                counter_array._counter_parameters[i] = counter;
            }

            string json_counter_array = JsonUtility.ToJson(counter_array);
            writer.WriteLine(json_counter_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Mirrors LoadRuler. It returns one inner array per count group, checks each position
        /// against the volume dimensions, returns INVALID_DATA at the first point outside them, and
        /// reports null data in the parsed file as INVALID_FILE.
        /// </summary>
        public ExportStatus LoadCounter(VolumeData volume_data, ref Vector3[][] volume_positions, string path = "") {
            if (path == "") {
                path = GetCounterPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_counter_array = reader.ReadToEnd();
            reader.Close();
            CounterArray counter_array = JsonUtility.FromJson<CounterArray>(json_counter_array);

            try {
                volume_positions = new Vector3[counter_array._counter_parameters.Length][];
                for (int i = 0; i < counter_array._counter_parameters.Length; i++) {
                    volume_positions[i] = new Vector3[counter_array._counter_parameters[i]._volume_positions.Count];
                    for (int j = 0; j < counter_array._counter_parameters[i]._volume_positions.Count; j++) {
                        Vector3 p = counter_array._counter_parameters[i]._volume_positions[j];
                        if (Utilities.Math.ValidVolumePosition(p, volume_data._width, volume_data._height, volume_data._depth)) {
                            volume_positions[i][j] = p;
                        }
                        else {
                            return ExportStatus.INVALID_DATA;
                        }
                    }
                }
            }
            catch (NullReferenceException) {
                return ExportStatus.INVALID_FILE;
            }
            return ExportStatus.SUCCESS;
        }
        /// <summary>
        /// Filters the CSV file at original_path down to rows whose first value appears in the
        /// trajectory id list of the volume's PointCloudTrajectory annotation, then writes them to
        /// export_path under the original first line. Without that annotation it returns
        /// EXPORT_FAILED before reading anything. Values are parsed with the invariant culture, and
        /// a row is kept only if every token parses. For example, with ids {3}, the row "3,1.5,2"
        /// is kept, "4,1.5,2" is dropped, and a text header is dropped by parsing but written back
        /// as the first output line.
        /// </summary>
        public ExportStatus ExportTrajectory(Volume.Volume volume, string original_path = "", string export_path = "") {

            if (!volume._annotation_data_dictionary.ContainsKey(WidgetType.PointCloudTrajectory)) {
                return ExportStatus.EXPORT_FAILED;
            }
            List<float> id_list = ((PointCloudTrajectoryData)volume._annotation_data_dictionary[WidgetType.PointCloudTrajectory])._trajectory_id_list;
            // Read original
            string[] lines = File.ReadAllLines(original_path);
            List<List<float>> datapoints = new List<List<float>>();
            // The column count comes from the first line, and one value list is created per
            // column. Kept values are stored column by column and reassembled into rows when the
            // file is written.
            int size = lines[0].Split(',').Length;
            for (int i = 0; i < size; i++) {
                datapoints.Add(new List<float>());
            }
            char sep = ',';
            for (int i = 0; i < lines.Length; i++) {
                string[] tokens = lines[i].Split(sep);

                float?[] temproraryDatapoint = new float?[tokens.Length];

                bool valid = true;
                for (int j = 0; j < tokens.Length; j++) {
                    float outFloat;
                    if (!float.TryParse(tokens[j], NumberStyles.Float, CultureInfo.InvariantCulture, out outFloat)) {
                        temproraryDatapoint[j] = null;
                        valid = false;
                    }
                    else {
                        temproraryDatapoint[j] = outFloat;
                    }
                }
                // valid means every token parsed, so none of the nullable entries is null and the
                // float casts below have values to convert.
                if (valid && id_list.Contains((float)temproraryDatapoint[0])) {
                    for (int j = 0; j < tokens.Length; j++) {
                        datapoints[j].Add((float)temproraryDatapoint[j]);
                    }
                }

            }


            List<float[]> dataOut = new List<float[]>();
            foreach (List<float> columns in datapoints) {
                dataOut.Add(columns.ToArray());
            }
            using (StreamWriter sw = new StreamWriter(export_path)) {
                sw.WriteLine(lines[0]);
                // The row count is taken from the first column. Each kept row adds one value to
                // every column, so all column lists grow together.
                for (int i = 0; i < datapoints[0].Count; i++) {
                    string row = "";
                    for (int j = 0; j < datapoints.Count; j++) {
                        // ToString uses the current culture, and Replace turns a comma decimal
                        // separator into '.'. Every value is followed by a comma, so each output
                        // row ends with a trailing comma.
                        row += datapoints[j][i].ToString().Replace(",", ".") + ",";
                    }
                    sw.WriteLine(row);
                    sw.Flush();
                }
            }

            return ExportStatus.SUCCESS;
        }

    /// <summary>
    /// Writes one CSV row per counted point. The Color ID column holds the 1-based count group
    /// number, and the coordinates are scaled by voxel size in en-US format. Groups with no points
    /// add no rows. An empty counts array returns EXPORT_FAILED without creating a file.
    /// </summary>
    public ExportStatus ExportCounter(VolumeData volume_data, Count[] counts, string export_path) {
            if (counts.Length != 0) {
                using (StreamWriter sw = new StreamWriter(export_path)) {
                    sw.WriteLine("Color ID,X,Y,Z");
                    for (int i = 0; i < counts.Length; i++) {
                        string row = "";
                        for (int j = 0; j < counts[i]._volume_positions.Count; j++) {
                            row = (i + 1).ToString() + "," +
                            (volume_data._voxel_size_x * counts[i]._volume_positions[j].x).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            (volume_data._voxel_size_y * counts[i]._volume_positions[j].y).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            (volume_data._voxel_size_z * counts[i]._volume_positions[j].z).ToString(CultureInfo.CreateSpecificCulture("en-US"));
                            sw.WriteLine(row);
                            sw.Flush();
                        }
                    }
                }
                return ExportStatus.SUCCESS;
            }
            return ExportStatus.EXPORT_FAILED;
        }
        #endregion Counter

        #region Volumetry

        /// <summary>
        /// Each Volumetry is saved as its index plus a copy of its ellipsoid list as an array, in
        /// the same wrapper pattern as the other measurements.
        /// </summary>
        public ExportStatus SaveVolumetry(VolumeData volume_data, Volumetry[] volumetries, string save_path = "") {
            string volumetry_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                volumetry_path = GetVolumetryPath(volume_data);
            }
            else {
                volumetry_path = save_path;
            }
            StreamWriter writer = new StreamWriter(volumetry_path, false);
            VolumetryArray volumetry_array = new VolumetryArray();
            volumetry_array._volumetry_parameters = new VolumetryParameters[volumetries.Length];
            for (int i = 0; i < volumetries.Length; i++) {
                VolumetryParameters volumetry_param = VolumetryParameters.FromVolumetry(i, volumetries[i]._ellipsoids.ToArray());
                volumetry_array._volumetry_parameters[i] = volumetry_param;
            }

            string json_volumetry_array = JsonUtility.ToJson(volumetry_array);
            writer.WriteLine(json_volumetry_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Works like LoadRuler, but with Vector4 entries. Each Vector4 is passed whole to
        /// ValidVolumePosition together with the volume dimensions. The first invalid entry returns
        /// INVALID_DATA, and null data in the parsed file returns INVALID_FILE.
        /// </summary>
        public ExportStatus LoadVolumetry(VolumeData volume_data, ref Vector4[][] volume_positions, string path = "") {
            if (path == "") {
                path = GetVolumetryPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_volumetry_array = reader.ReadToEnd();
            reader.Close();
            VolumetryArray volumetry_array = JsonUtility.FromJson<VolumetryArray>(json_volumetry_array);
            try {
                volume_positions = new Vector4[volumetry_array._volumetry_parameters.Length][];
                for (int i = 0; i < volumetry_array._volumetry_parameters.Length; i++) {
                    volume_positions[i] = new Vector4[volumetry_array._volumetry_parameters[i]._volume_positions.Count];
                    for (int j = 0; j < volumetry_array._volumetry_parameters[i]._volume_positions.Count; j++) {
                        Vector4 p = volumetry_array._volumetry_parameters[i]._volume_positions[j];
                        if (Utilities.Math.ValidVolumePosition(p, volume_data._width, volume_data._height, volume_data._depth)) {
                            volume_positions[i][j] = p;
                        }
                        else {
                            return ExportStatus.INVALID_DATA;
                        }
                    }
                }
            }
            catch (NullReferenceException) {
                return ExportStatus.INVALID_FILE;
            }
            return ExportStatus.SUCCESS;
        }
        /// <summary>
        /// Writes one CSV row per ellipsoid with the 1-based group number, the centre scaled by
        /// voxel size, the raw radius and a sphere volume of 4/3·π·r³ scaled by 0.001. For example,
        /// radius 10 gives about 4188.79, which is written as about 4.19. The radius itself is not
        /// multiplied by the voxel size. An empty array returns EXPORT_FAILED.
        /// </summary>
        public ExportStatus ExportVolumetry(VolumeData volume_data, Volumetry[] volumetries, string export_path) {
            if (volumetries.Length != 0) {
                using (StreamWriter sw = new StreamWriter(export_path)) {
                    sw.WriteLine("Color ID,X,Y,Z,Radius,Volume");
                    for (int i = 0; i < volumetries.Length; i++) {
                        string row = "";
                        for (int j = 0; j < volumetries[i]._ellipsoids.Count; j++) {
                            float radius = volumetries[i]._ellipsoids[j]._radius;
                            float volume = (4.0f / 3.0f) * Mathf.PI * (radius * radius * radius) * 0.001f; //In cm
                            row = (i + 1).ToString() + "," +
                            (volume_data._voxel_size_x * volumetries[i]._ellipsoids[j]._volume_position.x).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            (volume_data._voxel_size_y * volumetries[i]._ellipsoids[j]._volume_position.y).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            (volume_data._voxel_size_z * volumetries[i]._ellipsoids[j]._volume_position.z).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            radius.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            volume.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                            sw.WriteLine(row);
                            sw.Flush();
                        }
                    }
                }
                return ExportStatus.SUCCESS;
            }
            return ExportStatus.EXPORT_FAILED;
        }
        #endregion Volumetry

        #region Selector
        /// <summary>
        /// One SelectorParameters entry is written per selection, tagged with its index.
        /// SelectorParameters.FromSelection determines which selection fields are stored.
        /// </summary>
        public ExportStatus SaveSelector(VolumeData volume_data, Selection[] selections, string save_path = "") {
            string selector_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                selector_path = GetSelectorPath(volume_data);
            }
            else {
                selector_path = save_path;
            }
            StreamWriter writer = new StreamWriter(selector_path, false);
            SelectorArray selector_array = new SelectorArray();
            selector_array._selector_parameters = new SelectorParameters[selections.Length];
            for (int i = 0; i < selections.Length; i++) {
                SelectorParameters selector = SelectorParameters.FromSelection(i, selections[i]);
                selector_array._selector_parameters[i] = selector;
            }

            string json_selector_array = JsonUtility.ToJson(selector_array);
            writer.WriteLine(json_selector_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Returns two parallel jagged arrays, one of positions and one of tool sizes, per
        /// selection. Sizes are filled inside the position loop at the same index j, so each saved
        /// selection is expected to have as many tool sizes as positions. Positions are
        /// bounds-checked against the volume dimensions, but sizes are copied without a range
        /// check.
        /// </summary>
        public ExportStatus LoadSelector(VolumeData volume_data, ref Vector3[][] volume_positions, ref uint[][] sizes, string path = "") {
            if (path == "") {
                path = GetSelectorPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_selector_array = reader.ReadToEnd();
            reader.Close();
            SelectorArray selector_array = JsonUtility.FromJson<SelectorArray>(json_selector_array);

            try {
                volume_positions = new Vector3[selector_array._selector_parameters.Length][];
                sizes = new uint[selector_array._selector_parameters.Length][];
                for (int i = 0; i < selector_array._selector_parameters.Length; i++) {
                    volume_positions[i] = new Vector3[selector_array._selector_parameters[i]._volume_positions.Count];
                    sizes[i] = new uint[selector_array._selector_parameters[i]._tool_sizes.Count];
                    for (int j = 0; j < selector_array._selector_parameters[i]._volume_positions.Count; j++) {
                        Vector3 p = selector_array._selector_parameters[i]._volume_positions[j];
                        if (Utilities.Math.ValidVolumePosition(p, volume_data._width, volume_data._height, volume_data._depth)) {
                            volume_positions[i][j] = p;
                        }
                        else {
                            return ExportStatus.INVALID_DATA;
                        }
                        sizes[i][j] = selector_array._selector_parameters[i]._tool_sizes[j];
                    }
                }
            }
            catch (NullReferenceException) {
                return ExportStatus.INVALID_FILE;
            }
            return ExportStatus.SUCCESS;
        }
        /// <summary>
        /// The CSV holds only the 1-based selection number and the voxel-scaled positions. Tool
        /// sizes are left out.
        /// </summary>
        public ExportStatus ExportSelector(VolumeData volume_data, Selection[] selections, string export_path) {
            if (selections.Length != 0) {
                using (StreamWriter sw = new StreamWriter(export_path)) {
                    sw.WriteLine("Color ID,X,Y,Z");
                    for (int i = 0; i < selections.Length; i++) {
                        for (int j = 0; j < selections[i]._volume_positions.Count; j++) {
                            string row = "";
                            Vector3 scaled = new Vector3(volume_data._voxel_size_x * selections[i]._volume_positions[j].x,
                                volume_data._voxel_size_y * selections[i]._volume_positions[j].y,
                                volume_data._voxel_size_z * selections[i]._volume_positions[j].z);
                            row = (i + 1).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.x.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.z.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                            sw.WriteLine(row);
                            sw.Flush();
                        }
                    }
                }
                return ExportStatus.SUCCESS;
            }
            return ExportStatus.EXPORT_FAILED;
        }
        #endregion Selector

        #region Tagger
        /// <summary>
        /// The JSON text is built on the calling thread from the current voxel arrays, so later
        /// changes to those arrays do not reach the file. Only the disk write runs on
        /// WritingThread. SUCCESS is returned as soon as the thread starts, before the file is
        /// written. Each label's array index is stored with it as a uint.
        /// </summary>
        public ExportStatus SaveTagger(VolumeData volume_data, Vector3Int[][] voxel_array, string save_path = "") {
            // Stop the previous writing thread if there is one
            if (_writing_thread != null) {
                _writing_thread.Stop();
                _writing_thread = null;
            }

            string tagger_path;
            if (save_path == "") {
                CheckExportPath(volume_data);
                tagger_path = GetTaggerPath(volume_data);
            }
            else {
                tagger_path = save_path;
            }
            TaggerArray tagger_array = new TaggerArray();
            tagger_array._tagger_parameters = new TaggerParameters[voxel_array.Length];
            for (uint i = 0; i < voxel_array.Length; i++) {
                TaggerParameters tagger = TaggerParameters.FromTag(i, voxel_array[i]);
                tagger_array._tagger_parameters[i] = tagger;
            }

            string json_tagger_array = JsonUtility.ToJson(tagger_array);

            _writing_thread = new WritingThread(tagger_path, json_tagger_array, false);
            _writing_thread.Start();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Sizes the output by Constants.LABEL_COLORS.Length, not by the number of entries in the
        /// file, and reads file entry i for each label i. The file is therefore expected to hold at
        /// least one entry per label colour. A slot whose stored _label differs from its position,
        /// or which has no voxels, keeps an array of default (0,0,0) values of the saved length.
        /// The first position outside the volume returns INVALID_DATA.
        /// </summary>
        public ExportStatus LoadTagger(VolumeData volume_data, ref Vector3Int[][] voxel_positions, string path = "") {
            if (path == "") {
                path = GetTaggerPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_tagger_array = reader.ReadToEnd();
            reader.Close();
            TaggerArray tagger_array = JsonUtility.FromJson<TaggerArray>(json_tagger_array);
            try {
                voxel_positions = new Vector3Int[Constants.LABEL_COLORS.Length][];
                for (int i = 0; i < Constants.LABEL_COLORS.Length; i++) {
                    voxel_positions[i] = new Vector3Int[tagger_array._tagger_parameters[i]._voxel_positions.Count];
                    if (i == tagger_array._tagger_parameters[i]._label && tagger_array._tagger_parameters[i]._voxel_positions.Count > 0) {
                        for (int j = 0; j < tagger_array._tagger_parameters[i]._voxel_positions.Count; j++) {
                            Vector3Int p = tagger_array._tagger_parameters[i]._voxel_positions[j];
                            if (Utilities.Math.ValidVolumePosition(p, volume_data._width, volume_data._height, volume_data._depth)) {
                                voxel_positions[i][j] = p;
                            }
                            else {
                                return ExportStatus.INVALID_DATA;
                            }
                        }
                    }
                }
            }
            catch (NullReferenceException) {
                return ExportStatus.INVALID_FILE;
            }
            return ExportStatus.SUCCESS;
        }
        /// <summary>
        /// Writes every tag voxel as a CSV row with the 1-based label number and integer voxel
        /// coordinates scaled by voxel size. An empty tags array returns EXPORT_FAILED.
        /// </summary>
        public ExportStatus ExportTagger(VolumeData volume_data, Vector3Int[][] tags, string export_path) {
            if (tags.Length != 0) {
                using (StreamWriter sw = new StreamWriter(export_path)) {
                    sw.WriteLine("Color ID,X,Y,Z");
                    for (int i = 0; i < tags.Length; i++) {
                        for (int j = 0; j < tags[i].Length; j++) {
                            string row = "";
                            Vector3 scaled = new Vector3(volume_data._voxel_size_x * tags[i][j].x,
                                volume_data._voxel_size_y * tags[i][j].y,
                                volume_data._voxel_size_z * tags[i][j].z);
                            row = (i + 1).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.x.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.y.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "," +
                            scaled.z.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                            sw.WriteLine(row);
                            sw.Flush();
                        }
                    }
                }
                return ExportStatus.SUCCESS;
            }
            return ExportStatus.EXPORT_FAILED;
        }

        #endregion Tagger

        #region Clipper

        /// <summary>
        /// Unlike the other save methods, this one has no save_path parameter and always writes to
        /// the default per-volume clipper file.
        /// </summary>
        public ExportStatus SaveClipper(VolumeData volume_data, List<ClippingPlane> clipping_planes) {
            CheckExportPath(volume_data);
            StreamWriter writer = new StreamWriter(GetClipperPath(volume_data), false);
            ClipperArray cp_array = new ClipperArray();
            cp_array._clipper_parameters = new ClipperParameters[clipping_planes.Count];
            for (int i = 0; i < clipping_planes.Count; i++) {
                ClipperParameters cp = ClipperParameters.FromClipper(clipping_planes[i]);
                cp_array._clipper_parameters[i] = cp;
            }

            string json_clipper_array = JsonUtility.ToJson(cp_array);
            writer.WriteLine(json_clipper_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Creates a new ClippingPlane from each saved plane number, local position and local
        /// rotation. No range checks are applied to these values.
        /// </summary>
        public ExportStatus LoadClipper(VolumeData volume_data, ref ClippingPlane[] cp_array, string path = "") {
            if (path == "") {
                path = GetClipperPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_clipper_array = reader.ReadToEnd();
            reader.Close();
            ClipperArray clipper_array = JsonUtility.FromJson<ClipperArray>(json_clipper_array);
            // A null parse result is reported as INVALID_FILE before the parameter array is read.
            if (clipper_array == null) {
                return ExportStatus.INVALID_FILE;
            }
            cp_array = new ClippingPlane[clipper_array._clipper_parameters.Length];
            for (int i = 0; i < clipper_array._clipper_parameters.Length; i++) {
                cp_array[i] = new ClippingPlane(clipper_array._clipper_parameters[i]._plane_number, clipper_array._clipper_parameters[i]._local_position, clipper_array._clipper_parameters[i]._local_rotation);
            }
            return ExportStatus.SUCCESS;
        }

        #endregion Clipper

        #region Cropper

        /// <summary>
        /// Always writes to the default per-volume cropper file. Each hull is saved with its index
        /// through ConvexHullParameters.FromConvexHull.
        /// </summary>
        public ExportStatus SaveConvexHulls(VolumeData volume_data, ConvexHullData[] convex_hulls) {
            CheckExportPath(volume_data);
            StreamWriter writer = new StreamWriter(GetCropperHullPath(volume_data), false);
            ConvexHullArray convex_array = new ConvexHullArray();
            convex_array._convex_hull_parameters = new ConvexHullParameters[convex_hulls.Length];
            for (int i = 0; i < convex_hulls.Length; i++) {
                ConvexHullParameters convex = ConvexHullParameters.FromConvexHull(i, convex_hulls[i]);
                convex_array._convex_hull_parameters[i] = convex;
            }

            string json_convex_array = JsonUtility.ToJson(convex_array);
            writer.WriteLine(json_convex_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Copies each hull's saved local positions into a jagged array. There is no bounds check
        /// here and no NullReferenceException handling, unlike the measurement loads.
        /// </summary>
        public ExportStatus LoadConvexHull(VolumeData volume_data, ref Vector3[][] local_positions, string path = "") {
            if (path == "") {
                path = GetCropperHullPath(volume_data);
            }
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_convex_array = reader.ReadToEnd();
            reader.Close();
            ConvexHullArray convex_array = JsonUtility.FromJson<ConvexHullArray>(json_convex_array);

            local_positions = new Vector3[convex_array._convex_hull_parameters.Length][];
            for (int i = 0; i < convex_array._convex_hull_parameters.Length; i++) {
                local_positions[i] = new Vector3[convex_array._convex_hull_parameters[i]._local_positions.Count];
                for (int j = 0; j < convex_array._convex_hull_parameters[i]._local_positions.Count; j++) {
                    Vector3 p = convex_array._convex_hull_parameters[i]._local_positions[j];
                    local_positions[i][j] = p;
                }
            }
            return ExportStatus.SUCCESS;
        }

        #endregion Cropper

        #region ScreenCapture

        /// <summary>
        /// Encodes the texture as PNG and writes it into the per-volume folder under
        /// screen_capture_name. This method does not create the folder, and File.WriteAllBytes
        /// throws DirectoryNotFoundException if it is missing.
        /// </summary>
        public void SaveScreenCapturePNG(Texture2D screen_capture, VolumeData volume_data, string screen_capture_name) {
            byte[] img_bytes = screen_capture.EncodeToPNG();
            File.WriteAllBytes(GetExportPath(volume_data) + "/" + screen_capture_name, img_bytes);
        }

        /// <summary>
        /// Rewrites each entry of the caller's array in place so that it points into the per-volume
        /// folder. For example, a path ending in "cap1.png" becomes GetExportPath(volume_data) +
        /// "/cap1.png". The caller's array is therefore changed by this call as well as saved.
        /// </summary>
        public ExportStatus SaveScreenCaptures(VolumeData volume_data, string[] screen_names) {
            CheckExportPath(volume_data);
            StreamWriter writer = new StreamWriter(GetScreenCapturePath(volume_data), false);
            ScreenCaptureArray screen_array = new ScreenCaptureArray();
            for (int i = 0; i < screen_names.Length; i++) {
                screen_names[i] = GetExportPath(volume_data) + "/" + Path.GetFileName(screen_names[i]);
            }
            screen_array._screen_captures = screen_names;
            string json_screen_capture_array = JsonUtility.ToJson(screen_array);
            writer.WriteLine(json_screen_capture_array);
            writer.Close();
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Always reads the default per-volume list. The names are returned as stored, with no
        /// check that the image files still exist.
        /// </summary>
        public ExportStatus LoadScreenCaptures(VolumeData volume_data, ref string[] screen_names) {
            var path = GetScreenCapturePath(volume_data);
            if (!File.Exists(path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            StreamReader reader;
            try {
                reader = new StreamReader(path);
            }
            catch (FileNotFoundException) {
                Debug.Log("here 0");
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            catch (DirectoryNotFoundException) {
                Debug.Log("here &");
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            string json_screen_capture_array = reader.ReadToEnd();
            reader.Close();
            ScreenCaptureArray screen_array = JsonUtility.FromJson<ScreenCaptureArray>(json_screen_capture_array);
            screen_names = screen_array._screen_captures;
            return ExportStatus.SUCCESS;
        }

        /// <summary>
        /// Deletes whatever path it is given, regardless of the volume, and reports
        /// FILE_DOES_NOT_EXIST when that path is absent.
        /// </summary>
        public ExportStatus ScreenCaptureDelete(VolumeData volume_data, string file_path) {

            if (!File.Exists(file_path)) {
                return ExportStatus.FILE_DOES_NOT_EXIST;
            }
            File.Delete(file_path);
            return ExportStatus.SUCCESS;
        }
        #endregion ScreenCapture

        #region HTMLResults
        /// <summary>
        /// Builds a complete HTML page as a list of lines, writes it to results.html in the
        /// per-volume folder, then asks the platform to open it. The page begins with a volume
        /// summary table. Counts, ruler segments, volumetry and screen capture sections follow,
        /// each added only when its data is non-empty. Coordinates are voxel indices times voxel
        /// size, printed in en-US format.
        /// </summary>
        public void SaveHTMLResults(VolumeData volume_data, ViewInstance vi, MeasureInstance measure_instance) {
            List<string> lines = new List<string>();
            lines.Add("<!DOCTYPE html>");
            lines.Add("<head>");
            lines.Add("<title>" + "DIVA : " + Path.GetFileName(volume_data._file_path) + "</title>");

            lines.Add("<style>");
            lines.Add("table, th, td { border: 1px solid black; border-collapse: collapse; table-layout: fixed; font-family: \"Arial\", Helvetica, sans-serif; color:white; } th, td { padding: 15px; text-align: left; font-family: \"Arial\", Helvetica, sans-serif; color:white; } table#t01 { width: 100%; background-color: #f1f1c1; font-family: \"Arial\", Helvetica, sans-serif; color:white; } td { word-wrap:break-word font-family: \"Arial\", Helvetica, sans-serif; color:white; } p { font-family: \"Arial\", Helvetica, sans-serif; color:white; } h2 { font-family: \"Arial\", Helvetica, sans-serif; color:white; }");
            lines.Add("</style>");

            lines.Add("</head>");
            lines.Add("<html>");

            lines.Add("<body bgcolor=\"#404040\">");
            lines.Add("<h2>" + Path.GetFileName(volume_data._file_path) + "</h2>");
            lines.Add("<table>\n<tr>\n<td><b>Dimensions (px)</b></td>");
            lines.Add("<td>" + volume_data._width.ToString(CultureInfo.CreateSpecificCulture("en-US")) + " x " + volume_data._height.ToString(CultureInfo.CreateSpecificCulture("en-US")) + " x " + volume_data._depth.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td></tr>");
            lines.Add("<tr>\n<td><b>Directory</b></td>");
            lines.Add("<td>" + Path.GetDirectoryName(volume_data._file_path) + "</td></tr>");
            // Volumes without DICOM handles are labelled in "um" and use per-axis voxel sizes.
            // DICOM volumes are labelled in "mm" and use pixel spacing for x and y and the slice
            // location delta for z. For example, width 512 with _voxel_size_x 0.5 prints as 256.00
            // because of the F2 format.
            var units = volume_data._file_handles_dicom == null ? "um" : "mm";
            var dimensions = volume_data._file_handles_dicom == null ? new Vector3(volume_data._width * volume_data._voxel_size_x, volume_data._height * volume_data._voxel_size_y, volume_data._depth * volume_data._voxel_size_z) : new Vector3(volume_data._width * volume_data._dicom_metadata._pixel_spacing, volume_data._height * volume_data._dicom_metadata._pixel_spacing, volume_data._depth * volume_data._dicom_metadata._slice_location_delta);
            lines.Add("<tr>\n<td><b>Dimensions (" + units + ")</b></td>");
            lines.Add("<td>" + dimensions.x.ToString("F2", CultureInfo.CreateSpecificCulture("en-US")) + " x " + dimensions.y.ToString("F2", CultureInfo.CreateSpecificCulture("en-US")) + " x " + dimensions.z.ToString("F2", CultureInfo.CreateSpecificCulture("en-US")) + "</td></tr>");
            lines.Add("<tr>\n<td><b>Frames</b></td>\n");
            lines.Add("<td>" + volume_data._number_of_frames.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>\n</tr>");
            lines.Add("<tr>\n<td><b>Bits</b></td>\n");
            lines.Add("<td>" + volume_data._bits_per_sample.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>\n</tr>");
            lines.Add("<tr>\n<td><b>Channels</b></td>\n");
            lines.Add("<td>" + volume_data._samples_per_pixel.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>\n</tr>");

            // The 256-pixel width gives one column per histogram bin. GenerateHistogramTexture
            // reads histogram[x] for x from 0 to 255, so the normalized log histogram must have at
            // least 256 entries. The PNG is embedded as a base64 data URI, so the page does not
            // need a separate histogram file.
            Texture2D tex = new Texture2D(256, 128, TextureFormat.RGBA32, false);
            GenerateHistogramTexture(volume_data._normalized_log_histograms, tex);
            string tex_string = Convert.ToBase64String(tex.EncodeToPNG());
            lines.Add("<tr>\n<td><b>Log Histogram</b></td>\n");
            lines.Add("<td><img alt=\"Embedded Image\" src=\"data: image/png; base64,"+ tex_string + "\" /></td>\n</tr>");
            lines.Add("</table>\n<br>");

            // Only the first count group decides whether the section appears. Once it has points,
            // every group is listed with its 1-based number.
            if (measure_instance._counter_instance._count_array[0]._volume_positions.Count > 0) {
                lines.Add("<h2>Counts</h2>");
                lines.Add("<table><tr><td><b><center>Count</center></b></td><td><b><center>x</center></b></td><td><b><center>y</center></b></td><td><b><center>z</center></b></td></tr>");
                for (int i = 0; i < measure_instance._counter_instance._count_array.Length; i++) {
                    for (int j = 0; j < measure_instance._counter_instance._count_array[i]._volume_positions.Count; j++) {
                        lines.Add("<tr><td>" + (i + 1) + "</td>");
                        lines.Add("<td>" + (volume_data._voxel_size_x * measure_instance._counter_instance._count_array[i]._volume_positions[j].x).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + (volume_data._voxel_size_y * measure_instance._counter_instance._count_array[i]._volume_positions[j].y).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + (volume_data._voxel_size_z * measure_instance._counter_instance._count_array[i]._volume_positions[j].z).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("</tr>");
                    }
                }
                lines.Add("</table>");
            }

            if (measure_instance._ruler_instance._ruler_list.Count > 0) {
                lines.Add("<h2>Ruler Segments</h2>");
                lines.Add("<table><tr><td><b><center>Segment</center></b></td><td><b><center>x</center></b></td><td><b><center>y</center></b></td><td><b><center>z</center></b></td><td><b><center>Distance</center></b></td></tr>");
                for (int i = 0; i < measure_instance._ruler_instance._ruler_list.Count; i++) {
                    for (int j = 0; j < measure_instance._ruler_instance._ruler_list[i]._volume_positions.Count; j++) {
                        Vector3 current = new Vector3(volume_data._voxel_size_x * measure_instance._ruler_instance._ruler_list[i]._volume_positions[j].x, volume_data._voxel_size_y * measure_instance._ruler_instance._ruler_list[i]._volume_positions[j].y, volume_data._voxel_size_z * measure_instance._ruler_instance._ruler_list[i]._volume_positions[j].z);
                        lines.Add("<tr><td>" + (i + 1) + "</td>");
                        lines.Add("<td>" + (current.x).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + (current.y).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + (current.z).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        // The first point of a segment has no previous point, so its row has four
                        // cells and no distance. Later rows show the straight-line distance
                        // between consecutive scaled points. For example, (0,0,0) then (3,4,0)
                        // gives 5.
                        if (j > 0) {
                            Vector3 previous = new Vector3(volume_data._voxel_size_x * measure_instance._ruler_instance._ruler_list[i]._volume_positions[j - 1].x, volume_data._voxel_size_y * measure_instance._ruler_instance._ruler_list[i]._volume_positions[j - 1].y, volume_data._voxel_size_z * measure_instance._ruler_instance._ruler_list[i]._volume_positions[j - 1].z);
                            float dist = Vector3.Distance(current, previous);
                            lines.Add("<td>" + (dist).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        }
                        lines.Add("</tr>");
                    }
                }
                lines.Add("</table>");
            }
            // As with counts, the first volumetry group decides whether the section is shown. The
            // volume formula is the same one used by ExportVolumetry.
            if (measure_instance._volumetry_instance._volumetry_array[0]._ellipsoids.Count > 0) {
                lines.Add("<h2>Volumetry</h2>");
                lines.Add("<table><tr><td><b><center>Volumetry</center></b></td><td><b><center>x</center></b></td><td><b><center>y</center></b></td><td><b><center>z</center></b></td><td><b><center>Diameter</center></b></td><td><b><center>Volume</center></b></td></tr>");

                for (int i = 0; i < measure_instance._volumetry_instance._volumetry_array.Length; i++) {
                    for (int j = 0; j < measure_instance._volumetry_instance._volumetry_array[i]._ellipsoids.Count; j++) {
                        float radius = measure_instance._volumetry_instance._volumetry_array[i]._ellipsoids[j]._radius;
                        float volume = (4.0f / 3.0f) * Mathf.PI * (radius * radius * radius) * 0.001f; //In cm
                        lines.Add("<tr><td>" + (i + 1) + "</td>");
                        lines.Add("<td>" + (volume_data._voxel_size_x * measure_instance._volumetry_instance._volumetry_array[i]._ellipsoids[j]._volume_position.x).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + (volume_data._voxel_size_y * measure_instance._volumetry_instance._volumetry_array[i]._ellipsoids[j]._volume_position.y).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + (volume_data._voxel_size_z * measure_instance._volumetry_instance._volumetry_array[i]._ellipsoids[j]._volume_position.z).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        // The Diameter column is twice the stored radius, so radius 2.5 prints as
                        // 5.
                        lines.Add("<td>" + (2*radius).ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("<td>" + volume.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "</td>");
                        lines.Add("</tr>");
                    }
                }
                lines.Add("</table>");
            }
            if (vi._screen_captures_instance._screen_capture.Count > 0) {
                lines.Add("<h2>Screen Captures</h2>");
                for (int i = 0; i < vi._screen_captures_instance._screen_capture.Count; i++) {
                    // The image source is only the file name. The browser resolves it relative to
                    // results.html, which is in the same per-volume folder where
                    // SaveScreenCapturePNG and SaveScreenCaptures place the captures.
                    lines.Add("<img style=\"float: left; width: 30%; margin-right: 1%; margin-bottom: 1%;\" alt=\"Embedded Image\" src=\"" + Path.GetFileName(vi._screen_captures_instance._screen_capture[i]._file_path) + "\">");
                }
            }
            lines.Add("</body>");
            lines.Add("</html>");
            File.WriteAllLines(GetHTMLResultsPath(volume_data), lines);
            Application.OpenURL(GetHTMLResultsPath(volume_data));
        }
        #endregion HTMLResults
        #region Delete

        /// <summary>
        /// Recursively removes the entire per-volume folder: every saved JSON file, the capture
        /// images and results.html. The shared Export root and other volumes' folders are left in
        /// place.
        /// </summary>
        public void DeleteMetadata(VolumeData volume_data) {
            var path = GetExportPath(volume_data);
            if (Directory.Exists(path)) {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Creates the per-volume folder, including any missing parent folders, when it is absent.
        /// Save methods call it only on their default-path branch.
        /// </summary>
        private void CheckExportPath(VolumeData volume_data) {
            string export_path = GetExportPath(volume_data);
            if (!Directory.Exists(export_path)) {
                Directory.CreateDirectory(export_path);
            }
        }

        /// <summary>
        /// Nests a per-volume folder under the file's base name and its _md5 value. For example,
        /// "/data/cells.tif" gives "cells/" followed by that value. Two files with the same name
        /// but different _md5 values therefore get separate folders.
        /// </summary>
        private string GetVolumeDirectoryFromFilename(VolumeData volume_data) {
            return Path.GetFileNameWithoutExtension(volume_data._file_path) + "/" + volume_data._md5;
        }

        /// <summary>
        /// Public so that other code can locate the folder where the capture images and results for
        /// a volume are stored.
        /// </summary>
        public string GetExportPath(VolumeData volume_data) {
            return _export_path + "/" + GetVolumeDirectoryFromFilename(volume_data);
        }

        private string GetTransferFunctionPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _transfer_function_filename;
        }

        private string GetTransferFunction2FPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _transfer_function_2f_filename;
        }

        private string GetVisualizationParametersPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _visualization_parameters_filename;
        }

        private string GetRulerPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _ruler_segments_filename;
        }

        private string GetSplinePath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _spline_filename;
        }

        private string GetCounterPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _counter_filename;
        }

        private string GetVolumetryPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _volumetry_filename;
        }

        private string GetSelectorPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _selector_filename;
        }

        private string GetCropperHullPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _convex_hull_filename;
        }

        private string GetHTMLResultsPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _results_html_filename;
        }

        private string GetScreenCapturePath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _screen_capture_filename;
        }

        private string GetTaggerPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _feature_tags_filename;
        }

        private string GetClipperPath(VolumeData volume_data) {
            return GetExportPath(volume_data) + "/" + _clipper_planes_filename;
        }

        /// <summary>
        /// Draws one vertical bar per texture column. The bar height is histogram[x] times (height
        /// − 1), rounded and clamped to between 0 and height. Pixels below the bar top are light
        /// grey and partly transparent, the top pixel is white, and the pixels above are clear. For
        /// example, with height 128 and a value of 0.5, 63.5 rounds to 64, so rows 0 to 63 are
        /// grey, row 64 is white and rows 65 to 127 are clear.
        /// </summary>
        void GenerateHistogramTexture(float[] histogram, Texture2D texture) {
            int texture_width = texture.width;
            int texture_height = texture.height;

            for (int x = 0; x < texture_width; x++) {
                float fPos = Mathf.Round(histogram[x] * (texture_height - 1));
                int iPos = (int)Mathf.Min(texture_height, Mathf.Max(0, fPos));

                for (int y = 0; y < iPos; y++) {
                    texture.SetPixel(x, y, new Color(0.8f, 0.8f, 0.8f, 0.8f));
                }
                texture.SetPixel(x, iPos, Color.white);
                for (int y = iPos + 1; y < texture_height; y++) {
                    texture.SetPixel(x, y, Color.clear);
                }
            }
            // Point filtering keeps the bar edges sharp when the image is scaled. Apply uploads
            // the SetPixel changes so that EncodeToPNG sees them.
            texture.filterMode = FilterMode.Point;
            texture.Apply();
        }

        #endregion Delete
        /// <summary>
        /// Deletes the saved file for one annotation type. All four channel types delete the same
        /// shared transfer function file, so clearing one channel removes the saved curves for
        /// every channel. Profiler has nothing to delete, and any other type only logs a message.
        /// SUCCESS is returned in every case. File.Delete does nothing when the file is missing but
        /// its folder exists.
        /// </summary>
        public ExportStatus DeleteAnnotation(VolumeData volume_data, WidgetType widget_type) {
            switch (widget_type) {
                case WidgetType.Clipper:
                    File.Delete(GetClipperPath(volume_data));
                    break;
                case WidgetType.Cropper:
                    File.Delete(GetCropperHullPath(volume_data));
                    break;
                case WidgetType.Counter:
                    File.Delete(GetCounterPath(volume_data));
                    break;
                case WidgetType.Ruler:
                    File.Delete(GetRulerPath(volume_data));
                    break;
                case WidgetType.Spline:
                    File.Delete(GetSplinePath(volume_data));
                    break;
                case WidgetType.Tagger:
                    File.Delete(GetTaggerPath(volume_data));
                    break;
                case WidgetType.Selector:
                    File.Delete(GetSelectorPath(volume_data));
                    break;
                case WidgetType.ScreenCapture:
                    File.Delete(GetScreenCapturePath(volume_data));
                    break;
                case WidgetType.Channel1:
                    File.Delete(GetTransferFunctionPath(volume_data));
                    break;
                case WidgetType.Channel2:
                    File.Delete(GetTransferFunctionPath(volume_data));
                    break;
                case WidgetType.Channel3:
                    File.Delete(GetTransferFunctionPath(volume_data));
                    break;
                case WidgetType.Channel4:
                    File.Delete(GetTransferFunctionPath(volume_data));
                    break;
                case WidgetType.TransferFunction2F:
                    File.Delete(GetTransferFunction2FPath(volume_data));
                    break;
                case WidgetType.Profiler:
                    break;
                default:
                    Debug.Log("Widget Type Not Found");
                    break;
            }
            return ExportStatus.SUCCESS;
        }
    }
}
