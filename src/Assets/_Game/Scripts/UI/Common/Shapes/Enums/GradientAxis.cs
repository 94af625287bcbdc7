namespace Shapes2D
{
    /// <summary>
    /// Gradient axis.
    /// </summary>
    public enum GradientAxis
    {
        Horizontal,
        Vertical
    }
}
