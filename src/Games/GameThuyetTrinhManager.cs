/*
 * A plain behaviour, not a SchoolGameBase, holding only a game id.
 */
using UnityEngine;

public class GameThuyetTrinhManager : MonoBehaviour
{
    public int gameID;
}
