/*
 * Shapes2D shape kinds; Ellipse is 0, so it is the default.
 */
namespace Shapes2D
{
    public enum ShapeType
    {
        Ellipse,
        Polygon,
        Rectangle,
        Triangle,
        Path
    }
}
