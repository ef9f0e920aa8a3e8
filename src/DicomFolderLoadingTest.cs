/*
 * Asks for a folder at start-up, scans it for DICOM files and logs how many files carry each
 * acquisition number and each series number. The folder dialog is asynchronous, so ReadDicom runs
 * as its callback. Candidate files are filtered by extension and size before parsing, and
 * unreadable ones are skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using Dicom;
using Dicom.Imaging;

public class DicomFolderLoadingTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Open the image sequence that will be analyzed
        OpenNativeFolderBrowserImageSequence();
    }

    /// <summary>
    /// ReadDicom runs as the dialog callback and uses only the first selected path.
    /// </summary>
    void OpenNativeFolderBrowserImageSequence()
    {
        //Open a native folder browser and let the user choose the directory
        StandaloneFileBrowser.OpenFolderPanelAsync("Open Folder", "", false, paths => ReadDicom(paths));
    }

    private void ReadDicom(string[] paths)
    {
        // A null or empty path array ends the scan before any disk access.
        if (paths == null || paths.Length == 0)
            return;

        // The empty entry admits files with no extension, and ToLower makes the match
        // case-insensitive, so IMAGE.DCM passes.
        string[] dicomFileTypes = { ".dcm", ".ima", ".dic", "" };
        // Only the top level of the chosen folder is searched, not its subfolders.
        string[] filenames = Directory.GetFiles(paths[0], "*.*")
            .Where(f => dicomFileTypes.Contains(new FileInfo(f).Extension.ToLower()))
            .ToArray();

        // Avoid directories, files with a length smaller than 10
        List<string> fileNameList = new List<string>();
        for (int i = 0; i < filenames.Length; i++)
        {
            var fileSize = new System.IO.FileInfo(filenames[i]).Length;
            // The test is strictly greater than 10, so a 10-byte file is dropped as well.
            if (fileSize > 10)
                fileNameList.Add(filenames[i]);
        }

        filenames = fileNameList.ToArray();

        if (filenames.Length == 0)
        {
            Debug.Log("No DICOM files in directory.");
            return;
        }

        // Both maps count files per tag value, with the parsed number as key and the file count as
        // value. A file lacking the tag counts under key 0.
        Dictionary<int, int> acquisitionRangeDic = new Dictionary<int, int>();
        Dictionary<int, int> seriesRangeDic = new Dictionary<int, int>();

        for (int i = 0; i < filenames.Length; i++)
        {
            // Read the dicom file
            DicomDataset dicomDataset;
            // Any exception while opening or parsing skips only that file, so one bad file does
            // not end the scan.
            try
            {
                dicomDataset = DicomFile.Open(filenames[i]).Dataset;
            }
            catch (Exception)
            {
                Debug.Log("Skipping unreadable file: " + filenames[i]);
                continue;
            }

            // Acquisition Number
            int ac = int.Parse(dicomDataset.Get<string>(DicomTag.AcquisitionNumber, "0"),
                    System.Globalization.CultureInfo.InvariantCulture); //0 for not found

            // The first sighting adds a count of 1 and later ones increment it; three files with
            // acquisition 2 end as key 2 with value 3.
            if (acquisitionRangeDic.ContainsKey(ac))
                acquisitionRangeDic[ac] += 1;
            else
                acquisitionRangeDic.Add(ac, 1);



            // Series Number
            int se = int.Parse(dicomDataset.Get<string>(DicomTag.SeriesNumber, "0"),
                System.Globalization.CultureInfo.InvariantCulture);

            // Series Description
            dicomDataset.Get<string>(DicomTag.SeriesDescription, "-");
            if (seriesRangeDic.ContainsKey(se))
                seriesRangeDic[se] += 1;
            else
                seriesRangeDic.Add(se, 1);
        }

        foreach (var item in acquisitionRangeDic)
        {
            Debug.Log("Acquisition " + item.Key + "\t" + item.Value);
        }

        foreach (var item in seriesRangeDic)
        {
            Debug.Log("Series " + item.Key + "\t" + item.Value);
        }

        string[] namesArray = new string[filenames.Length];
    }

    /// <summary>
    /// Holds header fields read from one dataset, each taken with Get at element index 0.
    /// </summary>
    class DicomTags
    {
        private string manufacturer;
        private string series_description;
        private string modality;
        private string study_date;
        private string patient_age;
        private string patient_id;
        private string patient_sex;
        private string patient_height;
        private string patient_weight;
        private float spacing_between_slices;
        private string series_number;
        private string acquisition_number;
        private int samples_per_pixel;
        private float pixel_spacing;
        private int bits_per_pixel;

        public DicomTags(DicomDataset dataset)
        {
            manufacturer = dataset.Get<string>(DicomTag.Manufacturer, 0);
            series_description = dataset.Get<string>(DicomTag.SeriesDescription, 0);
            modality = dataset.Get<string>(DicomTag.Modality, 0);
            study_date = dataset.Get<string>(DicomTag.StudyDate, 0);
            patient_age = dataset.Get<string>(DicomTag.PatientAge, 0);
            patient_id = dataset.Get<string>(DicomTag.PatientID, 0);
            patient_sex = dataset.Get<string>(DicomTag.PatientSex, 0);
            patient_height = dataset.Get<string>(DicomTag.PatientSize, 0);
            patient_weight = dataset.Get<string>(DicomTag.PatientWeight, 0);
            // For multi-valued tags such as pixel spacing, only the value at index 0 is kept.
            spacing_between_slices = dataset.Get<float>(DicomTag.SpacingBetweenSlices, 0);
            series_number = dataset.Get<string>(DicomTag.SeriesNumber, 0);
            acquisition_number = dataset.Get<string>(DicomTag.AcquisitionNumber, 0);
            samples_per_pixel = dataset.Get<int>(DicomTag.SamplesPerPixel, 0);
            pixel_spacing = dataset.Get<float>(DicomTag.PixelSpacing, 0);
            bits_per_pixel = dataset.Get<int>(DicomTag.BitsAllocated, 0);
        }

        public void PrintTags()
        {
            Debug.Log("series number " + series_number);
            Debug.Log("acquisition number " + acquisition_number);
        }
    }
}
