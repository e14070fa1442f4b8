/// <summary>
/// A SchoolGameBase game keeping its id in a public field, separate from SetGameID.
/// </summary>
public class BindingDatasGame12 : SchoolGameBase
{
    public int gameID;
}
