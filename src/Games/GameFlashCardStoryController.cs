/// <summary>
/// A SchoolGameBase game keeping its id in a public field, separate from SetGameID.
/// </summary>
public class GameFlashCardStoryController : SchoolGameBase
{
    public int gameID;
}
