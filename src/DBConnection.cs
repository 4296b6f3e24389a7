using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// The leaderboard service's client: checks that the service answers and keeps its highest and
/// lowest scores, and posts the player's record to learn the player's rank. Requests run in
/// coroutines, so the frames go on while they are pending.
/// </summary>
public class DBConnection : MonoBehaviour
{
    public static DBConnection Instance;
    //The service's address, set in the scene
    public string URL;
    public bool NetworkAvailable;
    public int UserScore;
    public int MaxScore;
    public int MinScore;
    public event EventHandler DBDataLoaded;

    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    void Awake()
    {
        Instance = this;
    }

    //The service answers "max min"
    public IEnumerator GetScoresMaxMin(Action done)
    {
        Task<string> request = client.GetStringAsync(URL + "scores");
        while (!request.IsCompleted)
        {
            yield return null;
        }
        NetworkAvailable = request.Status == TaskStatus.RanToCompletion;
        if (NetworkAvailable)
        {
            string[] scores = request.Result.Split(' ');
            MaxScore = int.Parse(scores[0]);
            MinScore = int.Parse(scores[1]);
        }
        done();
    }

    public void GetData()
    {
        StartCoroutine(PostUserScore());
    }

    //The service keeps the user's best score and answers with the user's rank
    IEnumerator PostUserScore()
    {
        string query = "scores?user=" + Uri.EscapeDataString(AccessToken.CurrentAccessToken.UserId) + "&score=" + UserScore;
        Task<string> request = client.PostAsync(URL + query, null).ContinueWith(t => t.Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync()).Unwrap();
        while (!request.IsCompleted)
        {
            yield return null;
        }
        if (request.Status != TaskStatus.RanToCompletion)
        {
            Debug.Log("Score not posted: " + request.Exception.GetBaseException().Message);
            yield break;
        }
        LeaderboardUIController.Instance.PlayerRank = int.Parse(request.Result);
        if (DBDataLoaded != null)
        {
            DBDataLoaded(this, EventArgs.Empty);
        }
    }
}
