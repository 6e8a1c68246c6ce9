// Stand-in for the Wwise sound engine (a game global): the result of a call.

public enum AKRESULT
{
    AK_NotImplemented,
    AK_Success,
    AK_Fail,
    AK_FileNotFound,
}
