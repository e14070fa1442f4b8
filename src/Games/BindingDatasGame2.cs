/*
 * A SchoolGameBase game keeping its id also in a public field.
 */
namespace Game_2
{
    public class BindingDatasGame2 : SchoolGameBase
    {
        public int gameID;
    }
}
