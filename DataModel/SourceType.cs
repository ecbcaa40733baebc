/*
 * Kinds of emission source, and the two shapes an area source can take.
 */
namespace DataModel
{
    public enum SourceType
    {
        Point,
        Area,
        MCS,
        Line
    }

    public enum AreaSourceType
    {
        Polygon,
        Circle
    }
}
