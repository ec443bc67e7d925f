namespace TelneVex
{
    /// <summary>
    /// Marker for objects that are shown without a mesh (points and curves): they start in
    /// wireframe, get no shading edges, and display mode and material are not applied to them.
    /// </summary>
    public interface INonTriangulated
    {
    }
}
