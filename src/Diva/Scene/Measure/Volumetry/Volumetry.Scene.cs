/*
 * Axis x, y, z are 0, 1, 2, the indices Unity's Vector3 indexer uses.
 */
using Diva.Scene.Interact;

namespace Diva.Scene.Measure.Volumetry
{
    public enum Axis
    {
        x,
        y,
        z
    }
}
