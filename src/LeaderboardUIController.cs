using UnityEngine;

/// <summary>
/// The leaderboard's part of the UI: the player's rank, as the leaderboard service last gave it.
/// </summary>
public class LeaderboardUIController : MonoBehaviour
{
    public static LeaderboardUIController Instance;
    public int PlayerRank;

    void Awake()
    {
        Instance = this;
    }
}
