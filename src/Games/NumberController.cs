/*
 * A plain behaviour, not a SchoolGameBase, holding only a game id.
 */
using UnityEngine;

public class NumberController : MonoBehaviour
{
    public int gameId;
}
