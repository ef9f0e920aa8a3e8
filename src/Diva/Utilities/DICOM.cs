/* DICOM.cs
 * 
 * Provides utilities for handling DICOM (Digital Imaging and Communications in Medicine) images.
 * Specifically, this file contains functions for reading .dicom files, and providing
 * handles to the input stream for the main LoaderDICOM object.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.InteropServices;

using Dicom;
using Dicom.Imaging;
using Dicom.IO.Buffer;

namespace Diva.Utilities
{
    /// <summary>
    /// Helpers over fo-dicom for slice pixel loading, header metadata and slice orientation.
    /// </summary>
    public static class DICOM
    {
        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- DICOM METADATA STRUCT -------------
        * --------------------------------------------
        * --------------------------------------------
        */
        public struct DICOMMetadata {
            // Allow us to index into each section
            public string _institution_name; // string
            public string _body_part_examined; //string
            public string _study_description;
            public string _scanning_sequence;
            public string _sequence_variant;
            public string _protocol_name;
            public string _patient_position;
            public string _manufacturer;
            public string _series_description;
            public string _modality;
            public string _study_date;
            public string _series_number;
            public string _acquisition_number;
            public string _sequence_name;
            public string _patient_name;
            public string _patient_age;
            public string _patient_id;
            public string _patient_sex;
            public string _patient_height;
            public string _patient_weight;
            public string _repetition_time;
            public string _echo_time;
            public string _flip_angle;
            public string _magnetic_field_strength;
            public string _scan_options;
            public string _heart_rate;
            public string _contrast_agent;
            public uint _samples_per_pixel;
            /// <summary>
            /// Only the first value of PixelSpacing is kept.
            /// </summary>
            public float _pixel_spacing;
            public uint _bits_per_sample;
            public float _spacing_between_slices;       // Specifically for going between slices
            public uint _number_of_images;      // Number of images
            public uint _width;
            public uint _height;                // Rows
            public uint _number_of_channels;    // From ImageJ...
            public uint _number_of_frames;      // From ImageJ...
            public float _slice_thickness;      // Slice thickness
            /// <summary>
            /// Set to 65536 minus |PixelPaddingValue|, with the 65536 case replaced.
            /// </summary>
            public uint _pixel_padding_value;
            public float _slice_location_delta;     // Difference in the slice locations
            public System.Int32 _rescale_intercept;     // Intensity intercept (indicates where air is)
            public Vector3 _image_position_patient;         // Position of first image
        };

        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- DICOM 16-BIT .dcm IMPORTER --------
        * --------------------------------------------
        * --------------------------------------------
        */
        public static int LoadDICOM(DicomFile file, string[] filenames, int height, int width, int depth, uint frame, byte[] output_data, uint intercept, IntPtr percentage) {
            // Each file supplies one 16-bit slice, and slice i is copied to output at i * height *
            // width * 2. Only ArgumentOutOfRangeException is caught; other exceptions from opening
            // or decoding reach the caller.
            try {
                // Example: a 512 x 512 slice is 524,288 bytes.
                int size = height * width * 2; // 2 bytes per pixel = 16-sample

                // Files are grouped by frame with depth files each: frame 2 at depth 40 uses
                // filenames[80..119].
                for (int i = 0; i < depth; ++i) {
                    // Read the file...
                    file = DicomFile.Open(filenames[(depth * frame) + i]);

                    // Cloning to Explicit VR Little Endian makes fo-dicom transcode compressed
                    // pixel data, so the frame holds raw little-endian samples. Only the first
                    // frame of each file is read.
                    DicomPixelData pixelData = DicomPixelData.Create(file.Dataset.Clone(DicomTransferSyntax.ExplicitVRLittleEndian), false);
                    IByteBuffer pixels = pixelData.GetFrame(0); // population buffer

                    byte[] frame_bytes = pixels.Data;
                    // Rejects a frame shorter than one slice or a slice that would run past
                    // output_data. Frame bytes beyond size are ignored.
                    if (frame_bytes == null || frame_bytes.Length < size || (long)i * size + size > output_data.Length) {
                        UnityEngine.Debug.LogError(width + "\t" + height + "\t" + depth);
                        return -1;
                    }
                    // Assign to "output" array
                    // LSB  = Lower bits of the picture
                    // HSB  = Higher bits allow for 16 bits per sample
                    System.Buffer.BlockCopy(frame_bytes, 0, output_data, (i * size), size);

                    // Update the percentage for each slice...
                    Marshal.WriteInt32(percentage, (int)(((float)i / (float)depth) * 100));
                }
            } catch (System.ArgumentOutOfRangeException e) {
                // Something went wrong with parsing the file.
                // You may need to update LibDICOM.cs to extract the proper buffer
                UnityEngine.Debug.LogError(width + "\t" + height + "\t" + depth);
                return -1;
            }

            return 0;
        }

        /* 
         * Each .dcm file has its own header - each header is annoyingly
         * different depending on who wrote the machine code to produce the
         * .dcm file.
         */ 
        public static int ReadDICOMMetadata(DicomDataset dataset, ref DICOMMetadata output) {
            // Absent text tags become an empty string, never null.
            string default_value = "";

            // It's probably possible to do a fancier type of parsing for this,
            // but bugtesting is a lot easier this way.
            try {
                /*
                 * There's a lot of Dicom Information that can be retrieved, here is a sample.
                 */
                output._patient_name = dataset.Get<string>(DicomTag.PatientName, default_value);
                output._patient_age = dataset.Get<string>(DicomTag.PatientAge, default_value);
                output._patient_id = dataset.Get<string>(DicomTag.PatientID, default_value);           // Each individual receives their own ID
                output._patient_sex = dataset.Get<string>(DicomTag.PatientSex, default_value);
                output._patient_height = dataset.Get<string>(DicomTag.PatientSize, default_value);
                output._patient_weight = dataset.Get<string>(DicomTag.PatientWeight, default_value);
                output._institution_name = dataset.Get<string>(DicomTag.InstitutionName, default_value);
                output._body_part_examined = dataset.Get<string>(DicomTag.BodyPartExamined, default_value);
                output._study_description = dataset.Get<string>(DicomTag.StudyDescription, default_value);
                output._scanning_sequence = dataset.Get<string>(DicomTag.ScanningSequence, default_value);
                output._sequence_variant = dataset.Get<string>(DicomTag.SequenceVariant, default_value);
                output._protocol_name = dataset.Get<string>(DicomTag.ProtocolName, default_value);
                output._patient_position = dataset.Get<string>(DicomTag.PatientPosition, default_value);
                output._manufacturer = dataset.Get<string>(DicomTag.Manufacturer, default_value);             // Machine that made the image
                output._series_description = dataset.Get<string>(DicomTag.SeriesDescription, default_value);
                output._modality = dataset.Get<string>(DicomTag.Modality, default_value);                 // MR or CT
                output._study_date = dataset.Get<string>(DicomTag.StudyDate, default_value);
                output._series_number = dataset.Get<string>(DicomTag.SeriesNumber, default_value);
                output._acquisition_number = dataset.Get<string>(DicomTag.AcquisitionNumber, default_value);
                output._sequence_name = dataset.Get<string>(DicomTag.SequenceName, default_value);
                output._repetition_time = dataset.Get<string>(DicomTag.RepetitionTime, default_value);
                output._echo_time = dataset.Get<string>(DicomTag.EchoTime, default_value);
                output._flip_angle = dataset.Get<string>(DicomTag.FlipAngle, default_value);
                output._magnetic_field_strength = dataset.Get<string>(DicomTag.MagneticFieldStrength, default_value);
                output._scan_options = dataset.Get<string>(DicomTag.ScanOptions, default_value);
                output._heart_rate = dataset.Get<string>(DicomTag.HeartRate, default_value);
                output._contrast_agent = dataset.Get<string>(DicomTag.ContrastBolusAgent, default_value);

                // Get basic information
                output._samples_per_pixel = uint.Parse(dataset.Get<string>(DicomTag.SamplesPerPixel, "1"), System.Globalization.CultureInfo.InvariantCulture);
                // Index 0 picks the first value of a multi-valued tag. A failure in any numeric
                // field jumps to the catch and returns -1, with the text fields above already
                // written.
                output._pixel_spacing = float.Parse(dataset.Get<string>(DicomTag.PixelSpacing, 0), System.Globalization.CultureInfo.InvariantCulture);
                output._bits_per_sample = uint.Parse(dataset.Get<string>(DicomTag.BitsAllocated, 0), System.Globalization.CultureInfo.InvariantCulture);
                output._width = uint.Parse(dataset.Get<string>(DicomTag.Columns, 0), System.Globalization.CultureInfo.InvariantCulture);
                output._height = uint.Parse(dataset.Get<string>(DicomTag.Rows, 0), System.Globalization.CultureInfo.InvariantCulture);

                // Find the spacing between slices
                output._spacing_between_slices = float.Parse(dataset.Get<string>(DicomTag.SpacingBetweenSlices,"1.0"), System.Globalization.CultureInfo.InvariantCulture);
                // Absent spacing and thickness default to 1.0. InvariantCulture keeps "." as the
                // decimal separator on every locale.
                output._slice_thickness = float.Parse(dataset.Get<string>(DicomTag.SliceThickness, "1.0"), System.Globalization.CultureInfo.InvariantCulture);
                // Components 0, 1 and 2 of ImagePositionPatient become x, y and z.
                output._image_position_patient = new Vector3(dataset.Get<float>(DicomTag.ImagePositionPatient, 0), dataset.Get<float>(DicomTag.ImagePositionPatient, 1), dataset.Get<float>(DicomTag.ImagePositionPatient, 2));

                // Example: padding -2000 gives 63536; absent or 0 gives 65536, which the capping
                // below replaces.
                output._pixel_padding_value = (uint)(65536 - Mathf.Abs(int.Parse(dataset.Get<string>(DicomTag.PixelPaddingValue, "0"), System.Globalization.CultureInfo.InvariantCulture)));
                
                // intercept is an unsigned 16-bit integer value. It's retrieved as if it were SIGNED, meaning
                // a negative value (corresponding to signed) indicated that our sample was in the range of (1, 65536) instead of (-32768, 32768)
                output._rescale_intercept = (System.Int32)System.Math.Round(double.Parse(dataset.Get<string>(DicomTag.RescaleIntercept, "0"), System.Globalization.CultureInfo.InvariantCulture));

                // Capping value
                output._pixel_padding_value = ((output._pixel_padding_value == 65536) ? 62512 : output._pixel_padding_value );

                // DICOM input is always treated as one channel and one frame.
                output._number_of_channels = 1;
                output._number_of_frames = 1;
            } catch {
                // Any exception, not only parse errors, yields -1.
                return -1; 
            }

            return 0;
        }

        /*
         * Each .dcm file is stored in a cartesian coordinate system in Unity.
         * However, many files don't actually use the XYZ coordinate system -
         * so, we need to determine what coordinate system they "actually" are
         * in.
         * 
         * This is done by finding the axis along which the images run
         */
        public static Diva.Volume.ImageOrientation GetImageOrientation(Vector3 p0, Vector3 p1, ref float slice_difference) {
            // Slices run along the axis with the largest change between two slice positions, and
            // its sign picks Positive or Negative. Example: p0 (0,0,0), p1 (0.1,0,-2.5) gives
            // NegativeZ and slice_difference 2.5.
            Vector3 diff = p1 - p0;

            float x_diff = Mathf.Abs(diff.x);
            float y_diff = Mathf.Abs(diff.y);
            float z_diff = Mathf.Abs(diff.z);

            // Comparisons are strict, so a tie for largest, including p0 == p1, falls through to
            // None and leaves slice_difference unchanged.
            if(x_diff > y_diff && x_diff > z_diff) {
                slice_difference = x_diff;

                if ((diff.x) >= 0) {
                    return Diva.Volume.ImageOrientation.PositiveX;
                } else {
                    return Diva.Volume.ImageOrientation.NegativeX;
                }
            }

            if (y_diff > x_diff && y_diff > z_diff) {
                slice_difference = y_diff;

                if ((diff.y) >= 0) {
                    return Diva.Volume.ImageOrientation.PositiveY;
                } else {
                    return Diva.Volume.ImageOrientation.NegativeY;
                }
            }

            if (z_diff > y_diff && z_diff > x_diff) {
                slice_difference = z_diff;

                if ((diff.z) >= 0) {
                    return Diva.Volume.ImageOrientation.PositiveZ;
                } else {
                    return Diva.Volume.ImageOrientation.NegativeZ;
                }
            }

            return Diva.Volume.ImageOrientation.None;
        }

        public static Quaternion GetVolumeRotation(Diva.Volume.ImageOrientation image_orientation) {
            // Each orientation maps to a fixed Euler rotation, which Unity applies z, then x, then
            // y. None and any other value get identity.
            switch (image_orientation) {
                case Diva.Volume.ImageOrientation.NegativeX:
                    return Quaternion.Euler(180f, -90, 0);
                case Diva.Volume.ImageOrientation.PositiveX:
                    return Quaternion.Euler(0, 90, 180);
                case Diva.Volume.ImageOrientation.NegativeY:
                    return Quaternion.Euler(180, 0f, 0f);
                case Diva.Volume.ImageOrientation.PositiveY:
                    return Quaternion.Euler(180, 180, 0f);
                case Diva.Volume.ImageOrientation.NegativeZ:
                    return Quaternion.Euler(90, 0, 0);
                case Diva.Volume.ImageOrientation.PositiveZ:
                    return Quaternion.Euler(-90, 180f, 0f);
            }

            return Quaternion.identity;
        }
    }
}
