namespace Diva.Scene.View
{
    /// <summary>
    /// How the voxels along a ray are combined into one projection pixel.
    /// </summary>
    public enum ProjectionType
    {
        MAX,
        MIN,
        AVERAGE,
        SUMMATION
    }

    /// <summary>
    /// The surface the projection is taken on.
    /// </summary>
    public enum ProjectionShape
    {
        PLANAR,
        SPHERICAL,
        CYLINDRICAL
    }
}
