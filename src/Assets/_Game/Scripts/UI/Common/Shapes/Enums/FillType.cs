/*
 * Enumerates Shapes2D fill modes; None is numbered 0, so it is the default value.
 */
namespace Shapes2D
{
    /// <summary>
    /// Fill type
    /// </summary>
    public enum FillType
    {
        None,
        MatchOutlineColor,
        SolidColor,
        Gradient,
        Grid,
        CheckerBoard,
        Stripes,
        Texture
    }

}
