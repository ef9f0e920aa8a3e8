/*
 * Gives the label's Text a bold style, size 20, the assigned font, and its own material built from
 * the custom font shader when the object wakes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.View.OrientationLabel {
    public class OrientationLabelScript : MonoBehaviour
    {
        public Text _text;
        public Font _font;
        
        void Awake()
        {            
            _text.fontSize = 20;
            // A new material per label means the fade colour set on it affects only this label.
            _text.material = new Material(Shader.Find("Diva/Font Shader"));
            _text.font = _font;
            _text.fontStyle = FontStyle.Bold;
        }
    }
}
