/*
 * Stores an XY panel's material, fixed x/y bricks and last-shown z brick.
 */
using UnityEngine;

namespace Diva.Scene.View.Sampler
{
    public class SampleXYInstance : MonoBehaviour
    {
        public Material _material;
        public uint _x_index;
        public uint _y_index;
        public uint _z_brick;
    }
}
