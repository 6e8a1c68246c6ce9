using RoR2;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// A sound the server plays for everyone by its index (EffectManager.SimpleSoundEffect, an
    /// OverlapAttack's impactSound). Made by Content.CreateAndAddNetworkSounds, which sets its
    /// eventName; the index is valid once the game has built its catalogs.
    /// </summary>
    public class NetworkSounds : NetworkSoundEventDef
    {
    }
}
