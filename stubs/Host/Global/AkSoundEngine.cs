// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

public class AkSoundEngine
{
    public static void StopPlayingID(uint in_playingID) { }
    public static AKRESULT SetGameObjectOutputBusVolume(GameObject p0, GameObject p1, float p2) { return default; }
    public static uint PostEvent(string p0, GameObject p1) { return default; }
    public static AKRESULT SetGameObjectOutputBusVolume(ulong p0, ulong p1, float p2) { return default; }
    public static ulong GetAkGameObjectID(GameObject p0) { return default; }
    public static AKRESULT AddBasePath(string basePath) { return default; }
    public static AKRESULT LoadBank(string bankName, out uint bankID) { bankID = default; return default; }
}
