/*
 * One thumbnail tile for a saved screen capture. SetEntry records the file path, fits the image
 * and its outline to the texture's aspect ratio inside the tile, and parents the tile. Clicking
 * the thumbnail sends its texture to the preview through DesktopInterfaceEvents. Deleting asks for
 * confirmation, then raises OnScreenCaptureDelete with the tile itself.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class ScreenCaptureEntryInstance : MonoBehaviour
    {
        public Button _thumbnail_button;
        public RawImage _thumbnail_image;
        public RawImage _outline_image;
        public Button _delete_button;

        public string _file_path;

        public event ObjectEventHandler OnScreenCaptureDelete;

        private void Awake()
        {
            // The cast with as gives null if the image holds a texture that is not a Texture2D.
            _thumbnail_button.onClick.AddListener(() => { DesktopInterfaceEvents.SetScreenCapturePreview.Invoke(_thumbnail_image.texture as Texture2D); });
            _delete_button.onClick.AddListener(() => { Globals.YesNoChoice("Delete screen capture?", () => { ScreenCaptureDelete(); }, null); });
        }

        public void SetEntry(string file_path, Texture2D texture, Transform parent)
        {
            // Calculate where to place the image and the image's outline
            float longer_side = Mathf.Max(texture.width, texture.height);
            // Scales both sides by the longer one, so the longer side becomes 1. Example:
            // 1920x1080 gives (1, 0.5625); z is not used.
            Vector3 normalized_dimensions = new Vector3(texture.width, texture.height, 1f) / longer_side;
            // The tile's rect is read before the sizes change below, so both the image and the
            // outline are based on the original tile size.
            Rect thumbnail_rect = _thumbnail_image.transform.GetComponent<RectTransform>().rect;

            _file_path = file_path;
            // The image is 2 units smaller than the outline on each axis, so the outline shows as
            // a border around it. Example: a 200x200 tile with a 1920x1080 capture gives an
            // outline of 200x112.5 and an image of 198x110.5.
            _thumbnail_image.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(thumbnail_rect.width * normalized_dimensions.x - 2f, thumbnail_rect.height * normalized_dimensions.y - 2f);
            _outline_image.rectTransform.sizeDelta = new Vector2(thumbnail_rect.width * normalized_dimensions.x, thumbnail_rect.height * normalized_dimensions.y);
            _thumbnail_image.texture = texture;

            this.transform.SetParent(parent, false);
        }

        private void ScreenCaptureDelete()
        {
            OnScreenCaptureDelete?.Invoke(this);
        }
    }
}
