// Stand-in for the game (Risk of Rain 2): not the real code. Marks a static method (ConCommandArgs) as a console
// command.

namespace RoR2
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ConCommandAttribute : System.Attribute
    {
        public ConCommandAttribute() { }
        public string commandName;
        public ConVarFlags flags;
        public string helpText;
    }
}
