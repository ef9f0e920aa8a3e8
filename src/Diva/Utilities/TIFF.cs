/*
 * Provides utilities for handling TIFF (Tagged Image File Format) images.
 * Specifically, this file contains functions for reading .tiff files, and
 * providing handles to the input stream.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.InteropServices;

using LibTiff;

namespace Diva.Utilities
{
    /// <summary>
    /// Reads TIFF images through the LibTiff wrapper into a caller-supplied byte buffer that holds
    /// one frame of a volume, slice after slice. Callers first run ReadMetadata to learn the width,
    /// height, bit depth and scanline size and, from an ImageJ description, the channel, slice and
    /// frame counts; those values choose the loader and the sizes passed to it. Single-file loaders
    /// seek to the first directory of the wanted frame and step forward with TIFFReadDirectory,
    /// while sequence loaders open one file per slice. Multi-channel loaders read one directory per
    /// channel and interleave them through ReadDirectory or Read16bitDoubleChannelDirectory, with
    /// FitsInOutput bounding every write. Each loader writes a progress percentage per slice and
    /// returns -1 as soon as a directory seek, scanline read or bounds check fails.
    /// </summary>
    public static class TIFF
    {
        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- STATUS CODE MESSAGES --------------
        * --------------------------------------------
        * --------------------------------------------
        */
        public enum TIFFStatus {
            /// <summary>
            /// The failure codes are negative, so none can be mistaken for SUCCESS. ReadMetadata
            /// returns the first missing required tag in the order width, height, bits per sample,
            /// samples per pixel, and it returns MISSING_DIRECTORIES when an ImageJ "images" value
            /// does not parse.
            /// </summary>
            MISSING_WIDTH = -64,
            MISSING_HEIGHT = -63,
            MISSING_DIRECTORIES = -62,
            MISSING_BITSPERSAMPLE = -61,
            MISSING_SAMPLESPERPIXEL = -60,
            MISSING_SCANLINESIZE = -59,
            SUCCESS = 0,
        };

        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- TIFF METADATA STRUCT --------------
        * --------------------------------------------
        * --------------------------------------------
        */
        public struct TIFFMetaData {
            /// <summary>
            /// Width and height come straight from the tags of whichever directory is current when
            /// ReadMetadata runs.
            /// </summary>
            public uint _width;
            public uint _height;
            /// <summary>
            /// For ImageJ files this is the "images" count cast to ushort, so only its low 16 bits
            /// are kept; otherwise it is the directory count that the library reports.
            /// </summary>
            public ushort _number_of_directories;
            public ushort _bits_per_sample;
            public ushort _samples_per_pixel;
            /// <summary>
            /// Bytes in one row as reported by TIFFScanlineSize. The loaders use it both as the
            /// size of the row buffer and as the row stride in the output.
            /// </summary>
            public int _scanline_size;
            public uint _number_of_channels;
            /// <summary>
            /// For ImageJ files this comes from "slices" or is derived as images / (channels * frames);
            /// otherwise it is the directory count.
            /// </summary>
            public uint _slices_per_channel;
            /// <summary>
            /// Stays 1 unless an ImageJ description supplies "frames".
            /// </summary>
            public uint _number_of_frames;
            public string _filename;
            /// <summary>
            /// Only an ImageJ token that parses as true sets this; any other text leaves it false.
            /// </summary>
            public bool _is_hyperstack;
        };

        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- SINGLE FILE TIFF LOADING ----------
        * --------------------------------------------
        * --------------------------------------------
        * Single-TIFF loading encodes the "stack" of images
        * within the single .tiff file.
        */
        public static int LoadStack(TIFFFile file, int scanline_size, uint height, uint depth, uint frame, byte[] output_data, IntPtr percentage) {
            // One row buffer is reused for every row of every slice, so its size must match the
            // scanline size the library reports.
            byte[] scanline = new byte[scanline_size];

            // Directories are stored frame after frame, with depth slices in each frame, so frame
            // 2 with depth 30 starts at directory 60.
            if (Wrapper.TIFFSetDirectory(file, frame * depth) == -1) return -1;
            
            for (int d = 0; d < depth; ++d) {
                for (int y = 0; y < height; ++y) {
                    if (Wrapper.TIFFReadScanline(file, scanline, y) == -1) return -1;

                    // Rows are packed tightly. With height 256 and scanline size 512, slice 2 row
                    // 3 lands at 2*256*512 + 3*512 = 263680. The long arithmetic keeps large
                    // volumes from wrapping before the bounds check.
                    long offset = (long)d * height * scanline_size + (long)y * scanline_size;
                    if (!FitsInOutput(offset, scanline_size, output_data)) return -1;

                    Buffer.BlockCopy(scanline, 0, output_data, (int)offset, scanline_size);
                }
                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));
                // The percentage is written before the next directory is read, so for depth 4 it
                // runs 0, 25, 50, 75 and never reaches 100 inside the loop. Skipping the read
                // after the last slice keeps the file positioned on the frame's final directory.
                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }
            }

            // Returning 0 means every slice of the frame was copied.
            return 0;
        }
        
        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- RETRIEVING .TIFF METADATA ---------
        * --------------------------------------------
        * --------------------------------------------
        */
        public static TIFFStatus ReadMetadata(TIFFFile file, ref TIFFMetaData output) {
            // TIFFGetField fills these wrappers by ref and returns 1 only when the tag is found,
            // which is what each check below tests.
            UInt32Field width = new UInt32Field();
            UInt32Field height = new UInt32Field();
            UInt16Field bits_per_sample = new UInt16Field();
            UInt16Field samples_per_pixel = new UInt16Field();

            // We need width, height, bits-per-sample and samples-per-pixel
            int retval = Wrapper.TIFFGetField(file, TiffTag.IMAGEWIDTH, ref width);
            if (retval != 1) return TIFFStatus.MISSING_WIDTH;

            retval = Wrapper.TIFFGetField(file, TiffTag.IMAGELENGTH, ref height);
            if (retval != 1) return TIFFStatus.MISSING_HEIGHT;

            retval = Wrapper.TIFFGetField(file, TiffTag.BITSPERSAMPLE, ref bits_per_sample);
            if (retval != 1) return TIFFStatus.MISSING_BITSPERSAMPLE;

            retval = Wrapper.TIFFGetField(file, TiffTag.SAMPLESPERPIXEL, ref samples_per_pixel);
            if (retval != 1) return TIFFStatus.MISSING_SAMPLESPERPIXEL;

            // This is read only after the four required tags are found, so a file missing any of
            // them returns before reaching this call.
            int scanline_size = Wrapper.TIFFScanlineSize(file);

            // Attempt to retrieve ImageJ-specific metadata, if applicable
            uint num_channels;
            uint slices_per_channel;
            ushort number_of_directories;
            uint number_of_frames;
            bool is_hyperstack = false;

            // Retrieve the ImageJ descriptions
            StringField description = new StringField();
            // The description is optional. If it is absent, the file is simply handled as a plain
            // TIFF.
            int retval2 = Wrapper.TIFFGetField(file, TiffTag.IMAGEDESCRIPTION, ref description);

            // Retrieve the description...
            bool imagej_tiff = false;
            string[] parsed_description = null;
            int parsed_length = 0;
            
            if(retval2 == 1) {
                // Split() with no arguments breaks on any whitespace, so "ImageJ=... images=60
                // channels=3" becomes one token per key. Only the text before the first '=' of the
                // first token is compared with "ImageJ".
                parsed_description = description.ToString().Split();
                parsed_length = parsed_description.Length;

                if (parsed_length >= 1) {
                    imagej_tiff = ((parsed_description[0].Split('='))[0] == "ImageJ");
                }
            }

            if (imagej_tiff) {
                string key, value;
                string[] split;
                uint images = 0;
                // These defaults hold when a key is absent: one channel, one frame, and zero
                // slices, which means the slice count is derived after parsing.
                num_channels = 1;
                slices_per_channel = 0;
                uint frames = 1;

                // Token 0 is the ImageJ marker, so parsing starts at token 1. A token without
                // exactly one '=' ends parsing and keeps whatever was read so far.
                for (int i = 1; i < parsed_length; ++i) {
                    split = parsed_description[i].Split('=');

                    if(split.Length != 2) {
                        // Unknown Separator, this shouldn't really happen...
                        break;
                    }

                    key = split[0];
                    value = split[1];

                    // Check if our key matches any known fields from ImageJ.
                    switch (key) {
                        // Only "images" must parse. The other keys ignore a failed TryParse, which
                        // still writes 0, or false, into its target.
                        case "images":
                            if (!uint.TryParse(value, out images)) return TIFFStatus.MISSING_DIRECTORIES;
                            break;
                        case "channels":
                            uint.TryParse(value, out num_channels);
                            break;
                        case "slices":
                            uint.TryParse(value, out slices_per_channel);
                            break;
                        case "hyperstack":
                            bool.TryParse(value, out is_hyperstack);
                            break;
                        case "frames":
                            uint.TryParse(value, out frames);
                            break;
                    }
                }

                // An explicit "slices" value takes priority over the count derived from images,
                // channels and frames.
                if (slices_per_channel == 0) {
                    // Example: images=60, channels=3, frames=2 gives 10 slices; integer division drops
                    // any remainder.
                    slices_per_channel = images / (num_channels * frames);
                }

                number_of_directories = (ushort)images;
                number_of_frames = frames;
            } else {
                // Without an ImageJ description, the library walks the file to count directories,
                // and each directory counts as one slice of a single frame.
                number_of_directories = Wrapper.TIFFNumberOfDirectories(file);

                if (retval != 1) return TIFFStatus.MISSING_WIDTH;

                // Otherwise, each directory is a slice and each sample a channel
                num_channels = samples_per_pixel.value;
                slices_per_channel = number_of_directories;
                number_of_frames = 1;
            }

            // The output struct is written only after every required tag was found, so a failed
            // call leaves the caller's struct unchanged.
            output._width = width.value;
            output._height = height.value;
            output._number_of_directories = number_of_directories;
            output._bits_per_sample = bits_per_sample.value;
            output._samples_per_pixel = samples_per_pixel.value;
            output._scanline_size = scanline_size;
            output._number_of_channels = num_channels;
            output._slices_per_channel = slices_per_channel;
            output._number_of_frames = number_of_frames;
            output._is_hyperstack = is_hyperstack;

            return TIFFStatus.SUCCESS;
        }

        /*
        * --------------------------------------------
        * --------------------------------------------
        * -------- MULTIPLE FILE TIFF LOADING --------
        * --------------------------------------------
        * --------------------------------------------
        * Multi-TIFF loading reads a list of TIFF files
        * in such a way that each TIFF file is a single
        * image in the "stack" of images
        */
        public static int LoadSequence(TIFFFile file, string[] filenames, int scanline_size, uint height, uint depth, uint frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            for (int d = 0; d < depth; ++d) {
                // Each filename holds one slice, so filenames needs at least depth entries,
                // indexed from 0.
                file = Wrapper.TIFFOpen(filenames[d], "r");

                // Only the first directory of each file is copied.
                if (Wrapper.TIFFSetDirectory(file, 0) == -1) return -1;

                for (int y = 0; y < height; ++y) {
                    if (Wrapper.TIFFReadScanline(file, scanline, y) == -1) return -1;

                    // This is the same packed layout as LoadStack: slice d begins at byte
                    // d*height*scanline_size.
                    long offset = (long)d * height * scanline_size + (long)y * scanline_size;
                    if (!FitsInOutput(offset, scanline_size, output_data)) return -1;

                    Buffer.BlockCopy(scanline, 0, output_data, (int)offset, scanline_size);
                }
                
                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));
                
                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }

                // Each file is closed before the next is opened, so only one handle is open at a
                // time.
                Wrapper.TIFFClose(file);
            }

            return 0;
        }

        /// <summary>
        /// In a two-channel file, the directories alternate between channel 0 and channel 1 for
        /// each slice, so a frame spans depth*2 directories; with depth 10, frame 1 starts at
        /// directory 20. The two channels are interleaved byte by byte in the output.
        /// </summary>
        public static int Load8BitTwoChannelHyperstack(TIFFFile file, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            if (Wrapper.TIFFSetDirectory(file, start_frame * (depth * 2)) == -1) return -1;

            for (int d = 0; d < depth; ++d) {
                if (ReadDirectory(file, d, 2, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                // Advancing between the two ReadDirectory calls moves from channel 0 to channel 1
                // of the same slice. The read at the end of the loop moves on to channel 0 of the
                // next slice.
                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 2, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each file holds one slice with two directories per frame, so the wanted frame starts at
        /// directory start_frame*2 in every file.
        /// </summary>
        public static int Load8BitTwoChannelHyperstackSequence(TIFFFile file, string[] filenames, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            for (int d = 0; d < depth; ++d) {
                file = Wrapper.TIFFOpen(filenames[d], "r");

                if (Wrapper.TIFFSetDirectory(file, start_frame * 2) == -1) return -1;

                if (ReadDirectory(file, d, 2, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 2, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }
                
                Wrapper.TIFFClose(file);
            }

            return 0;
        }

        /// <summary>
        /// This uses the same per-file layout with three directories per frame. Channels 0, 1 and 2
        /// are interleaved, so each output pixel takes three consecutive bytes.
        /// </summary>
        public static int Load8BitThreeChannelHyperstackSequence(TIFFFile file, string[] filenames, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            for (int d = 0; d < depth; ++d) {
                file = Wrapper.TIFFOpen(filenames[d], "r");

                if (Wrapper.TIFFSetDirectory(file, start_frame * 3) == -1) return -1;

                if (ReadDirectory(file, d, 3, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 3, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 3, 2, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }

                Wrapper.TIFFClose(file);
            }

            return 0;
        }

        /// <summary>
        /// Each slice has three directories, so a frame spans depth*3 of them; with depth 8, frame
        /// 2 starts at directory 48.
        /// </summary>
        public static int Load8BitThreeChannelHyperstack(TIFFFile file, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            if (Wrapper.TIFFSetDirectory(file, start_frame * (depth * 3)) == -1) return -1;

            for (int d = 0; d < depth; ++d) {
                if (ReadDirectory(file, d, 3, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 3, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 3, 2, height, scanline_size, scanline, output_data) == -1) return -1;
                
                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Each file has four directories per frame, and each output pixel takes four bytes, one
        /// per channel in order 0 to 3.
        /// </summary>
        public static int Load8BitFourChannelHyperstackSequence(TIFFFile file, string[] filenames, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            for (int d = 0; d < depth; ++d) {
                file = Wrapper.TIFFOpen(filenames[d], "r");

                if (Wrapper.TIFFSetDirectory(file, start_frame * 4) == -1) return -1;

                if (ReadDirectory(file, d, 4, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 4, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 4, 2, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 4, 3, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }

                Wrapper.TIFFClose(file);
            }

            return 0;
        }

        /// <summary>
        /// A frame spans depth*4 directories, and the file is read channel 0 to 3 for each slice
        /// before moving to the next slice.
        /// </summary>
        public static int Load8BitFourChannelHyperstack(TIFFFile file, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            if (Wrapper.TIFFSetDirectory(file, start_frame * (depth * 4)) == -1) return -1;

            for (int d = 0; d < depth; ++d) {
                if (ReadDirectory(file, d, 4, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 4, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 4, 2, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (ReadDirectory(file, d, 4, 3, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each output pixel takes four bytes here, two for each channel, written by
        /// Read16bitDoubleChannelDirectory. Frames start at start_frame*depth*2, as in the 8-bit
        /// two-channel loader.
        /// </summary>
        public static int Load16BitTwoChannelHyperstack(TIFFFile file, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            if (Wrapper.TIFFSetDirectory(file, start_frame * (depth * 2)) == -1) return -1;

            for (int d = 0; d < depth; ++d) {
                if (Read16bitDoubleChannelDirectory(file, d, 0, height, scanline_size, scanline, output_data) == -1) return -1;
                
                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (Read16bitDoubleChannelDirectory(file, d, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// This is the per-file form of the 16-bit two-channel loader: the wanted frame starts at
        /// directory start_frame*2 in every file.
        /// </summary>
        public static int Load16BitTwoChannelHyperstackSequence(TIFFFile file, string[] filenames, int scanline_size, uint height, uint depth, uint start_frame, byte[] output_data, IntPtr percentage) {
            byte[] scanline = new byte[scanline_size];

            for (int d = 0; d < depth; ++d) {
                file = Wrapper.TIFFOpen(filenames[d], "r");

                if (Wrapper.TIFFSetDirectory(file, start_frame * 2) == -1) return -1;

                if (Read16bitDoubleChannelDirectory(file, d, 0, height, scanline_size, scanline, output_data) == -1) return -1;

                if (Wrapper.TIFFReadDirectory(file) == -1) return -1;

                if (Read16bitDoubleChannelDirectory(file, d, 1, height, scanline_size, scanline, output_data) == -1) return -1;

                // Update the percentage for each slice...
                Marshal.WriteInt32(percentage, (int)(((float)d / (float)depth) * 100));

                if (d < (depth - 1)) {
                    // Proceeed to the next directory...
                    if (Wrapper.TIFFReadDirectory(file) == -1) return -1;
                }

                Wrapper.TIFFClose(file);
            }

            return 0;
        }

        /// <summary>
        /// Copies one directory, a single channel, into interleaved output. The channel count is
        /// the stride between pixels; channel picks the byte within each pixel.
        /// </summary>
        private static int ReadDirectory(TIFFFile file, int slice, int channels, int channel, uint height, int scanline_size, byte[] scanline, byte[] output_data) {
            for(int y = 0; y < height; y++) {
                if (Wrapper.TIFFReadScanline(file, scanline, y) == -1) return -1;

                // Each slice takes height*scanline_size*channels bytes and each row takes
                // scanline_size*channels bytes. With scanline size 512 and 3 channels, row 2 of
                // slice 0 starts at 2*1536 = 3072.
                long addressing = (long)slice * height * scanline_size * channels + ((long)scanline_size * y * channels);

                // The length reaches the last byte written in this row, at index
                // (scanline_size-1)*channels+channel. For scanline size 512, 2 channels and
                // channel 1, that is 1024 bytes. An empty scanline writes nothing and skips the
                // check.
                if (scanline_size > 0 && !FitsInOutput(addressing, (long)(scanline_size - 1) * channels + channel + 1, output_data)) return -1;

                for(int x = 0; x < scanline_size; x++) {
                    output_data[addressing + x * channels + channel] = scanline[x];
                }
            }

            return (int)TIFFStatus.SUCCESS;
        }

        /// <summary>
        /// Copies one channel of 16-bit samples into an output where each pixel is four bytes:
        /// channel 0 fills the first two and channel 1 the last two. Bytes are copied in file order
        /// without swapping.
        /// </summary>
        private static int Read16bitDoubleChannelDirectory(TIFFFile file, int slice, int channel, uint height, int scanline_size, byte[] scanline, byte[] output_data) {
            for (int y = 0; y < height; y++) {
                if (Wrapper.TIFFReadScanline(file, scanline, y) == -1) return -1;

                // Output rows are twice the length of the input scanline because two channels
                // share each pixel.
                long addressing = (long)slice * height * scanline_size * 2 + ((long)scanline_size * y * 2);

                // x walks the row two bytes at a time, so a trailing odd byte is not copied. For x
                // = 4, the third sample, with channel 1, the bytes land at addressing + 10 and
                // addressing + 11.
                for (int x = 0; x + 1 < scanline_size; x += 2) {
                    long index = addressing + x * 2 + channel * 2;
                    if (!FitsInOutput(index, 2, output_data)) return -1;

                    output_data[index] = scanline[x + 0];
                    output_data[index + 1] = scanline[x + 1];
                }
            }

            return (int)TIFFStatus.SUCCESS;
        }

        /// <summary>
        /// Rejects a negative offset or length and any span that ends past the buffer. A span that
        /// ends exactly at the buffer's length is accepted.
        /// </summary>
        private static bool FitsInOutput(long offset, long length, byte[] output_data) {
            return offset >= 0 && length >= 0 && offset + length <= output_data.Length;
        }
    }
}
