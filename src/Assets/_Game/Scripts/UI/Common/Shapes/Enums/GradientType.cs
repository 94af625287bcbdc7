/*
 * Gradient kinds for Shapes2D; Linear is 0 and so the default.
 */
namespace Shapes2D
{
    public enum GradientType
    {
        Linear,
        Cylindrical,
        Radial
    }

}
