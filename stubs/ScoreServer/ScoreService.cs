// Stand-in of the game's leaderboard server, which is not here: an HttpListener that keeps each
// user's best score in memory.
//   GET  {prefix}scores                    -> "max min", the highest and lowest best scores (0 0 when none)
//   POST {prefix}scores?user=U&score=N     -> the user's rank among the users by best score (1 is the top)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public class ScoreService
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, int> best = new Dictionary<string, int>();

    public ScoreService(string prefix)
    {
        listener.Prefixes.Add(prefix);
    }

    public static void Main(string[] args)
    {
        var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
        new ScoreService(prefix).Start();
        Console.WriteLine("Score service on " + prefix);
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        listener.Close();
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            var request = context.Request;
            var response = context.Response;
            string answer;
            lock (best)
                answer = Answer(request.HttpMethod, request.Url.AbsolutePath, request.QueryString["user"], request.QueryString["score"]);
            response.StatusCode = answer == null ? 400 : 200;
            var body = Encoding.UTF8.GetBytes(answer ?? "bad request");
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }

    private string Answer(string method, string path, string user, string score)
    {
        if (!path.EndsWith("/scores"))
            return null;
        if (method == "GET")
            return best.Count == 0 ? "0 0" : best.Values.Max() + " " + best.Values.Min();
        if (method != "POST" || string.IsNullOrEmpty(user) || !int.TryParse(score, out var value))
            return null;
        best[user] = best.TryGetValue(user, out var old) ? Math.Max(old, value) : value;
        return (1 + best.Values.Count(v => v > best[user])).ToString();
    }
}
