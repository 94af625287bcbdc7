/*
 * Shapes2D polygon presets: Custom is 0 and the default; the named shapes run 1 through 12.
 */
namespace Shapes2D
{
    public enum PolygonPreset
    {
        Custom,
        Triangle,
        Diamond,
        Pentagon,
        Hexagon,
        Heptagon,
        Octagon,
        Nonagon,
        Decagon,
        Hendecagon,
        Dodecagon,
        Star,
        Arrow
    }
}
