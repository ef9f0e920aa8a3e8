/*
 * Limits how many active bricks render at once by turning on mesh renderers for the ones nearest
 * the camera, up to a budget. Start fills the distance and index arrays; each Update measures
 * again, sorts the indices by distance and hands out the budget in that order.
 */
using System;

namespace Diva.Scene.Volume
{
    using UnityEngine;


    public class BrickBudgeter : MonoBehaviour
    {
        /// <summary>
        /// Defaults to the maximum brick count, so by default every brick may render.
        /// </summary>
        public uint _brick_budget = (uint)Constants.MAXIMUM_NUMBER_OF_BRICKS;
        public GameObject[] _bricks;
        /// <summary>
        /// Must line up with _bricks index for index, because distances are measured here and
        /// applied to the brick at the same index.
        /// </summary>
        public VolumeShaderUpdate[] _volume_shader_updaters;
        private float[] _camera_distances;
        private int[] _index_array;
        private uint _active_bricks;

        public BoxInteraction _box_interaction;

        void Start()
        {
            _camera_distances = new float[_bricks.Length];
            _index_array = new int[_bricks.Length];

            for (int brick = 0; brick < _bricks.Length; ++brick)
            {
                // Squared distance keeps the nearest-first order without a square root.
                _camera_distances[brick] = Vector3.SqrMagnitude(_volume_shader_updaters[brick].transform.position - Globals._camera.transform.position);
                _index_array[brick] = brick;
            }
        }

        void Update()
        {
            // Skipped only when the budget is at least the brick count and was filled last frame;
            // the ulong casts compare the uint budget with the int length.
            if ((ulong)_brick_budget < (ulong)_bricks.Length || _active_bricks < _brick_budget)
            {
                for (int brick = 0; brick < _bricks.Length; ++brick)
                {
                    _camera_distances[brick] = Vector3.SqrMagnitude(_volume_shader_updaters[brick].transform.position - Globals._camera.transform.position);
                }

                // Sorts indices, not bricks, so ascending order of _index_array gives the nearest
                // brick first.
                Array.Sort(_index_array, (int a, int b) =>
                {
                    return _camera_distances[a].CompareTo(_camera_distances[b]);
                });

                _active_bricks = 0;

                // Inactive bricks neither count toward the budget nor have their renderer changed.
                // Example: with a budget of 6 and 8 active bricks, the nearest 6 render and the 2
                // farthest are hidden.
                for (int brick = 0; brick < _bricks.Length; ++brick)
                {
                    if (_bricks[_index_array[brick]].activeSelf)
                    {
                        if (_active_bricks < _brick_budget)
                        {
                            _bricks[_index_array[brick]].GetComponent<MeshRenderer>().enabled = true;
                            _active_bricks++;
                        }
                        else
                        {
                            _bricks[_index_array[brick]].GetComponent<MeshRenderer>().enabled = false;
                        }
                    }
                }
            }
        }
    }
}
