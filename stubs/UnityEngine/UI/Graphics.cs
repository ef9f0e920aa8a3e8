// Stands in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Image, RawImage and Text (they hold what is set; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material _default_material;
        Color _color = Color.white;
        Material _material;
        // The tint that CrossFadeColor/CrossFadeAlpha put on top of color (Unity's CanvasRenderer colour); fades end at once.
        internal Color _fade_color = Color.white;

        public virtual Color color { get => _color; set => _color = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public virtual Material material
        {
            get => _material != null ? _material : _default_material ??= new Material(Shader.Find("UI/Default"));
            set => _material = value;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha) targetColor.a = _fade_color.a;
            _fade_color = targetColor;
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => _fade_color.a = alpha;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic { }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        internal override string DescribeState() => texture == null ? null : "texture=" + texture.width + "x" + texture.height;
    }

    public class Text : MaskableGraphic
    {
        /// <summary>
        /// Setting null keeps null here, where Unity's Text stores an empty string; DescribeState
        /// treats null as empty.
        /// </summary>
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }

        internal override string DescribeState() => "text=\"" + (text ?? "").Replace("\n", "\\n") + "\"";
    }
}
