// Stand-in for the BepInEx mod loader: not the real code. Names a plug-in that must load first.

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }

        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }
    }
}
