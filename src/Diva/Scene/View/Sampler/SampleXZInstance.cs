/*
 * Stores an XZ panel's material, fixed x/z bricks and last-shown y brick.
 */
using UnityEngine;

namespace Diva.Scene.View.Sampler
{
    public class SampleXZInstance : MonoBehaviour
    {
        public Material _material;
        public uint _x_index;
        public uint _y_brick;
        public uint _z_index;
    }
}
