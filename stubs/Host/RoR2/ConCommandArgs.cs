// Stand-in for the game (Risk of Rain 2): not the real code. The words typed after a console command's name.

using System.Globalization;

namespace RoR2
{
    public struct ConCommandArgs
    {
        internal List<string> userArgs;
        internal string commandName;

        public int Count => userArgs != null ? userArgs.Count : 0;

        public string this[int i] => userArgs[i];

        public float GetArgFloat(int p0)
        {
            if (p0 >= Count || !float.TryParse(userArgs[p0], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                throw new ArgumentException(commandName + ": argument " + p0 + " is not a number");
            return value;
        }
    }
}
