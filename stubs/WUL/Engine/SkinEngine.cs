// Stand-in for the maker's WUL skin engine: no skin files exist, so it only records the chosen skin.
namespace WUL.Engine
{
    public static class SkinEngine
    {
        public static string ActiveSkin { get; private set; }

        public static string ProductKey { get; private set; }

        public static void ChangeSkin(string skinName, string productKey)
        {
            ActiveSkin = skinName;
            ProductKey = productKey;
        }
    }
}
