// Stand-in for Facepunch.Steamworks' AppId, SteamId and OverlayToStoreFlag.
namespace Steamworks
{
    public struct AppId
    {
        public uint Value;

        public static implicit operator AppId(uint value)
        {
            return new AppId { Value = value };
        }

        public static implicit operator AppId(int value)
        {
            return new AppId { Value = (uint)value };
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>
    /// Unlike Facepunch's SteamId, there are no implicit ulong conversions here; use Value.
    /// </summary>
    public struct SteamId
    {
        public ulong Value;

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public enum OverlayToStoreFlag
    {
        None = 0
    }
}
