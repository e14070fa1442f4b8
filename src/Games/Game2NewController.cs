/*
 * A plain behaviour, not a SchoolGameBase, holding only a game id.
 */
using UnityEngine;

public class Game2NewController : MonoBehaviour
{
    public int gameId;
}
