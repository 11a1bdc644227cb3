/*
 * Two location kinds: Static (0) and Moving (1).
 */
namespace Core.Objects.Classes
{
    public enum LocationType
    {
        Static,
        Moving
    }
}
