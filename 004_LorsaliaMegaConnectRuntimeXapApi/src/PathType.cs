/*
 * Tags a path's style. Unknown is zero, so it is the default value.
 */
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public enum PathType
    {
        Unknown, Linux, Windows
    }
}
