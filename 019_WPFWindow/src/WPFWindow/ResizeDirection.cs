/*
 * Lists the four diagonal compass directions that describe a resize.
 */
namespace WPFWindow
{
    public enum ResizeDirection
    {
        NorthEast,
        NorthWest,
        SouthEast,
        SouthWest
    }
}
