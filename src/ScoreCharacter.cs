/*
 * Holds one player's id, name and score; the constructor sets the id and name and leaves the score
 * at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreCharacter
{
    public ulong scPlayerId;
    public string scPlayerName;
    public int scPlayerScore;

    public ScoreCharacter(ulong newPlayerId, string newPlayerName)
    {
        scPlayerId = newPlayerId;
        scPlayerName = newPlayerName;
    }
}
