/*
 * Offers three choices for how members are picked for serialization.
 */
namespace FullSerializer
{
    public enum fsMemberSerialization
    {
        OptIn,
        OptOut,
        Default
    }
}
