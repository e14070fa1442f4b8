public class GameSpeechController : SchoolGameBase
{
    public int gameId;
    /// <summary>
    /// Speaking type 1 when set, else type 2.
    /// </summary>
    public bool ISpeakLoai1;
}
