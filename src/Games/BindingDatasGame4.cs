/*
 * A plain behaviour, not a SchoolGameBase, holding only a game id.
 */
using UnityEngine;

namespace Game_4
{
    public class BindingDatasGame4 : MonoBehaviour
    {
        public int gameID;
    }
}
