// Stand-in for the Wwise sound engine (a game global): plays nothing. A posted event is recorded
// (Record kind "sound", the event name); a bank loads when its file is there.

using System.IO;
using StandIn;

public class AkSoundEngine
{
    static readonly List<string> basePaths = new List<string>();
    static uint lastPlayingId;
    static uint lastBankId;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Record.Add("sound", eventName);
        return ++lastPlayingId;
    }

    /// <summary>Stops a playing event; nothing plays here, so there is nothing to stop.</summary>
    public static void StopPlayingID(uint playingID)
    {
    }

    public static AKRESULT SetGameObjectOutputBusVolume(GameObject emitter, GameObject listener, float volume) => AKRESULT.AK_Success;

    public static AKRESULT SetGameObjectOutputBusVolume(ulong emitterId, ulong listenerId, float volume) => AKRESULT.AK_Success;

    public static ulong GetAkGameObjectID(GameObject gameObject) => gameObject ? (ulong)gameObject.GetInstanceID() : ulong.MaxValue;

    /// <summary>A folder where banks are looked for.</summary>
    public static AKRESULT AddBasePath(string basePath)
    {
        basePaths.Add(basePath);
        return AKRESULT.AK_Success;
    }

    /// <summary>Loads a bank by file name (or path), looked for as given and in the base paths; fails when there is no such file.</summary>
    public static AKRESULT LoadBank(string bankName, out uint bankID)
    {
        bankID = 0;
        bool found = File.Exists(bankName) || basePaths.Any(folder => File.Exists(Path.Combine(folder, bankName)));
        if (!found)
        {
            return AKRESULT.AK_FileNotFound;
        }
        bankID = ++lastBankId;
        return AKRESULT.AK_Success;
    }
}
