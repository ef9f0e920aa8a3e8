/*
 * Stores a YZ panel's material, fixed y/z bricks and last-shown x brick.
 */
using UnityEngine;

namespace Diva.Scene.View.Sampler
{
    public class SampleYZInstance : MonoBehaviour
    {
        public Material _material;
        public uint _x_brick;
        public uint _y_index;
        public uint _z_index;
    }
}
