/*
 * Holds inspector references to one widget's plus, minus, left and right buttons, icon and label.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Diva.Scene {
    public class VRWidgetInstance: MonoBehaviour {
        public Button _plus;
        public Button _minus;
        public Button _left;
        public Button _right;
        public RawImage _icon;
        public Text _text;
    }
}
