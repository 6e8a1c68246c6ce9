// Stand-in for the game's asset-path list (RoR2BepInExPack): not the real code. The address of a game asset.

namespace RoR2BepInExPack.GameAssetPathsBetter
{
    public static class RoR2_Base_LemurianBruiser
    {
        public const string LemurianBigFireball_prefab = "RoR2/Base/LemurianBruiser/LemurianBigFireball.prefab";
    }
}
