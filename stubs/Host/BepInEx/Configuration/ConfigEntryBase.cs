// Stand-in for the BepInEx mod loader: not the real code.

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
    }
}
