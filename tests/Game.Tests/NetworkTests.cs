/*
 * Tests the score service link. Each test uses Play's local ScoreService on a free loopback port,
 * and HttpClient seeds the service and reads it back. The tests cover: a launch without the
 * service followed by a retry, login, posting a new record and showing its rank, a record made
 * while signed out, and a post that fails.
 */
using System.Net.Http;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class NetworkTests : Play
{
    [Fact]
    public void RetryFindsTheServiceThenLoginAndANewRecordShowTheRank()
    {
        Launch();
        // No service has been started yet, so the launch finds it unavailable and offers the retry
        // button.
        Until(() => UI.RetryButton.activeSelf);
        Assert.True(UI.TextServiceUnavailable.activeSelf);
        Assert.False(UI.FBLoginButton.activeSelf);
        StartService();
        Click("OnRetryButtonClick");
        Until(() => UI.FBLoginButton.activeSelf);
        Assert.False(UI.RetryButton.activeSelf);
        Assert.False(UI.TextServiceUnavailable.activeSelf);
        Click("Login");
        Assert.False(UI.FBLoginButton.activeSelf);
        using (var client = new HttpClient())
        {
            // The test seeds scores of 1000 and 10, so the player's 200 has to come back as rank
            // 2.
            client.PostAsync(ServiceUrl + "scores?user=rival&score=1000", null).Result.EnsureSuccessStatusCode();
            client.PostAsync(ServiceUrl + "scores?user=novice&score=10", null).Result.EnsureSuccessStatusCode();
            StartGame();
            BurnACountess();
            Key(KeyCode.K);
            // The rank text reads "?" until the response arrives. Until keeps waiting in real time
            // beyond ten seconds of frames, which gives the request time to finish.
            Until(() => UI.RankText.text != "?");
            Assert.Equal("2", UI.RankText.text);
            Assert.Equal("1000 10", client.GetStringAsync(ServiceUrl + "scores").Result);
        }
    }

    [Fact]
    public void ANewRecordSignedOutPostsNothing()
    {
        Launch(serviceUp: true);
        Until(() => UI.FBLoginButton.activeSelf);
        StartGame();
        BurnACountess();
        Key(KeyCode.K);
        Engine.Run(1);
        // The record is kept locally as 200, but nothing is ranked while signed out.
        Assert.Equal(200, DBConnection.Instance.UserScore);
        Assert.Equal("?", UI.RankText.text);
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void AScoreThatCannotBePostedLeavesTheRankUnknown()
    {
        Launch(serviceUp: true);
        Until(() => UI.FBLoginButton.activeSelf);
        Click("Login");
        // The service is stopped after login, so the post fails and the game logs "Score not
        // posted".
        Service.Stop();
        StartGame();
        BurnACountess();
        Key(KeyCode.K);
        Until(() => Output.ToString().Contains("Score not posted"));
        Assert.Equal("?", UI.RankText.text);
    }
}
