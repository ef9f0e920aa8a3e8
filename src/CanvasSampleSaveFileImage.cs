/*
 * Saves a generated image to a path chosen in a native save dialog. Awake builds a 100 by 100
 * solid red texture once, keeps only its PNG bytes and destroys the texture, so each click writes
 * those same bytes.
 */
using SFB;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// Sample for creating UI that relies on canvas
[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    //sample
    public Text output;

    private byte[] _textureBytes;

    private void Awake()
    {
        var width = 100;
        var height = 100;

        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                texture.SetPixel(x, y, Color.red);
            }
        }
        texture.Apply();

        _textureBytes = texture.EncodeToPNG();

        Destroy(texture);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
        // A null or empty path means no file was chosen, and nothing is written.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
