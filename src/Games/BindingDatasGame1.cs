/*
 * A SchoolGameBase game keeping its id also in a public field.
 */
namespace Game_1_Demo
{
    public class BindingDatasGame1 : SchoolGameBase
    {
        public int gameID;
    }
}
