namespace NarutoShippudenMod.Modules.Characters
{
    /// <summary>
    /// Where the game's items show on a survivor's model. This survivor has none
    /// (NarutoShippudenSurvivor.itemDisplays is null), so nothing is set up from it.
    /// </summary>
    public abstract class ItemDisplaysBase
    {
    }
}
