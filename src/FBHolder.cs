using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// The Facebook login: initialises the SDK, logs in from the menu's login button, and shows that
/// button only while the player is signed out and the leaderboard service can be reached.
/// </summary>
public class FBHolder : MonoBehaviour
{
    public static FBHolder Instance;
    public bool shouldFireEvent;

    void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        FB.Init(() => DealWithFBMenus(FB.IsLoggedIn));
    }

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile" }, () => DealWithFBMenus(FB.IsLoggedIn));
    }

    public void DealWithFBMenus(bool loggedIn)
    {
        UIController.Instance.FBLoginButton.SetActive(!loggedIn && DBConnection.Instance.NetworkAvailable);
    }
}
