/*
 * Holds a shared asset directory path for the Battle namespace.
 */
namespace Battle
{
    public static class BattleConfigs
    {
        public const string assetsDirName = "Assets/android/";
    }
}
