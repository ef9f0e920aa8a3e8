/*
 * Lets the user pick a DICOM file and shows its first frame as a greyscale texture on _plane.
 * Start opens a native file dialog filtered to .dcm and .dic, and the dialog's callback passes the
 * first chosen path to ReadDicom. ReadDicom opens the file with fo-dicom and copies header tags
 * into a DicomTags object, which logs the series and acquisition numbers. It then turns the first
 * frame's bytes into colours and sets the resulting texture on the plane's material.
 */
using Dicom;
using Dicom.Imaging;
using Diva;
using SFB;
using UnityEngine;
using UnityEngine.UI;

public class DicomLoadingTest : MonoBehaviour
{
    public GameObject _plane;

    /// <summary>
    /// Holds values copied from a dataset's header in its constructor; only the series and
    /// acquisition numbers are read back, by PrintTags.
    /// </summary>
    private class DicomTags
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

        private int samples_per_pixel;   // i.e. color channels

        private float pixel_spacing;

        private int bits_per_pixel;

        /// <summary>
        /// Most tags fall back to an empty string or 0.0f when absent; Modality, SamplesPerPixel,
        /// PixelSpacing and BitsAllocated are read with no fallback value.
        /// </summary>
        public DicomTags(DicomDataset dataset)
        {
            // (0008,0070)	LO	Manufacturer
            this.manufacturer = dataset.Get<string>(DicomTag.Manufacturer, "");

            // (0008,103E)	LO	Series Description

            this.series_description = dataset.Get<string>(DicomTag.SeriesDescription, "");

            // (0008,0060)	CS	Modality

            this.modality = dataset.Get<string>(DicomTag.Modality);

            // (0008, 0020)	DA	Study Date

            this.study_date = dataset.Get<string>(DicomTag.StudyDate, "");

            // (0010,1010)	AS	Patient's Age

            this.patient_age = dataset.Get<string>(DicomTag.PatientAge, "");

            // (0010,0020)	LO	Patient ID

            this.patient_id = dataset.Get<string>(DicomTag.PatientID, "");

            // (0010,0040)	CS	Patient's Sex

            this.patient_sex = dataset.Get<string>(DicomTag.PatientSex, "");

            // (0010,1020)	DS	Patient's Size

            this.patient_height = dataset.Get<string>(DicomTag.PatientSize, "");

            // (0010,1030)	DS	Patient's Weight

            this.patient_weight = dataset.Get<string>(DicomTag.PatientWeight, "");

            // (0018,0088)	DS	Spacing Between Slices

            this.spacing_between_slices = dataset.Get<float>(DicomTag.SpacingBetweenSlices, 0.0f);

            // (0020,0011)	IS	Series Number

            this.series_number = dataset.Get<string>(DicomTag.SeriesNumber, "");

            // (0020,0012)	IS	Acquisition Number

            this.acquisition_number = dataset.Get<string>(DicomTag.AcquisitionNumber, "");

            // (0028,0002)	US	Samples per Pixel
            samples_per_pixel = dataset.Get<int>(DicomTag.SamplesPerPixel);

            // (0028,0030)	DS	Pixel Spacing

            pixel_spacing = dataset.Get<float>(DicomTag.PixelSpacing);

            // (0028,0100)	US	Bits Allocated

            bits_per_pixel = dataset.Get<int>(DicomTag.BitsAllocated);
        }

        public void PrintTags() {
            Debug.Log("series number " + series_number);
            Debug.Log("acquisition number " + acquisition_number);
        }
    }

    private void Start()
    {
        OpenNativeFileBrowserImageSequence();
    }

    private void OpenNativeFileBrowserImageSequence()
    {
        var extensions = new[] {
            new ExtensionFilter("DICOM File ", "dcm", "dic"),
        };

        // Multiselect is false, so the callback reads only paths[0]; it runs once the dialog
        // closes, and only then does ReadDicom run.
        StandaloneFileBrowser.OpenFilePanelAsync("Open File", "", extensions, false, (string [] paths) => {
            Debug.Log(paths[0]);
            ReadDicom(paths[0]);
        });
    }

    /// <summary>
    /// Everything below works on frame 0 only, so a multi-frame file shows just its first image.
    /// </summary>
    private void ReadDicom(string fileName) {
        // Open the dataset
        DicomDataset dataset = DicomFile.Open(fileName).Dataset;

        // Retrieve pixel data, transcoded to Explicit VR Little Endian so that compressed pixel
        // data is decoded to raw samples
        DicomPixelData pixelData = DicomPixelData.Create(dataset.Clone(DicomTransferSyntax.ExplicitVRLittleEndian));

        // Retrieve the pixel data buffer
        byte[] data = pixelData.GetFrame(0).Data;

        // Tags from header 

        DicomTags tags = new DicomTags(dataset);

        tags.PrintTags();

        Color[] pixels = new Color[data.Length];

        for (int i = 0; i < data.Length / 2; i++)
        {
            float color = data[2 * i] + (float)data[2 * i + 1] / 256.0f;

            pixels[i] = new Color(color, color, color, 1.0f);
        }

        Debug.Log("number of pixels = " + pixels.Length);

        // The texture takes its width and height from the pixel data, uses ARGB32 and is created
        // with mipmaps.
        Texture2D output_texture = new Texture2D((int)pixelData.Width, (int)pixelData.Height, TextureFormat.ARGB32, true);

        output_texture.SetPixels(pixels);

        // Apply uploads the pixels set above to the GPU; without it the plane would not show them.
        output_texture.Apply();

        // Reading .material gives this renderer its own material instance, so the texture change
        // affects only _plane.
        Material imageMaterial = _plane.GetComponent<MeshRenderer>().material;

        // The texture is bound through the shader property id held in
        // Constants.SHADER_ID_MAIN_TEX.
        imageMaterial.SetTexture(Constants.SHADER_ID_MAIN_TEX, output_texture);
    }
}
