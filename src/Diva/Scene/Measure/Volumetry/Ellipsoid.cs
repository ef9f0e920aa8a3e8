/*
 * Keeps the ellipsoids of one volumetry measurement, grouped under a label, together with a root
 * GameObject and the scripts tied to it. Each ellipsoid is a position in volume space with a
 * radius.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.Measure.Volumetry
{
    [System.Serializable]
    public class Volumetry
    {
        public uint _label;

        public GameObject _root_go;
        public List<Ellipsoid> _ellipsoids;

        public List<VolumetryScript> _volumetry_scripts;

        /// <summary>
        /// Removes the first ellipsoid whose position is closer than 0.1 to volume_position and
        /// stops there. A null list or no match leaves things unchanged. For example, (1,1,1)
        /// removes an ellipsoid at (1,1,1.05).
        /// </summary>
        public void RemoveEllipsoid(Vector3 volume_position)
        {
            if (_ellipsoids != null)
            {
                for (int i = 0; i < _ellipsoids.Count; i++)
                {
                    if (Vector3.Distance(_ellipsoids[i]._volume_position, volume_position) < 0.1f)
                    {
                        _ellipsoids.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }

    public class Ellipsoid
    {
        public Vector3 _volume_position;
        public float _radius;

        public Ellipsoid(Vector3 volume_position, float radius)
        {
            _volume_position = volume_position;
            _radius = radius;
        }

        /// <summary>
        /// Gives an ellipsoid with radius 0 at that position.
        /// </summary>
        public Ellipsoid(Vector3 volume_position)
        {
            _volume_position = volume_position;
            _radius = 0.0f;
        }
    }
}
