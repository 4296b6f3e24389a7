/*
 * Drives the game's world-space VR interface: the main menu with its difficulty carousel and about
 * pages, the pause and game-end panels, the HP bar, score text and the directional hit flashes.
 * Button handlers set CacheState, reset game objects and start the shutter animation.
 * UpdateUIState then applies CacheState through ChangeUIState, which toggles every panel for the
 * chosen state. Start registers the singleton, goes to the main menu and starts a score request
 * whose callback, OnNetworkStatusCheck, switches between the login and the offline controls.
 * Analytics events go out when the game starts, when about pages are shown and when a session
 * ends.
 */
using UnityEngine;

using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;
using System;
using Assets.FibrumAPI.Scripts;

public class UIController : MonoBehaviour {
    // Set numberFormat for all client and sdk msgs
		private System.Globalization.NumberFormatInfo nfi = new System.Globalization.CultureInfo ("en-US", false).NumberFormat;

		/// <summary>
		/// Selected difficulty, 0 for Easy, 1 for Normal and 2 for Hard, as SetupDifficulty derives
		/// it from the centre carousel label.
		/// </summary>
		public int cDifficultyLvl;
		public Sprite[] DiffucultySprites;
		public Image DiffucultyGlowImage;

		public GameController.GameState CacheState;
		public GameObject ScreenShutter;

		public GameObject CanvasWorld;

		public GameObject PausedPanel;
		public GameObject PauseButton;
		public GameObject NewRecordTag;
		//Toggles
		public ToggleGroup AboutPanelToggleGroup;
		public List<Toggle> AboutPanelToggles = new List<Toggle> ();
		/// <summary>
		/// Indexed in parallel with AboutPanelToggles, so toggle i shows group i.
		/// </summary>
		public GameObject[] AboutPanelGroups; //our residen panels
		public Toggle AboutPanelActiveToggle;

		//BASED ON STATE
		public GameObject PlayerCanvas;
		public GameObject BonusDamage;
		public GameObject BonusScore;

		public Image BonusDamageCircleImage;
		public Image BonusScoreCircleImage;
		//Text
		public Text BonusDamageTimerText;
		public Text BonusScoreTimerText;

		//Player
		public Image HpBarImage;

		//CAMERA
		public GameObject VRCamera;

		//Main Menu
		public GameObject MainMenuBasePanel;
		public GameObject MainMenuAboutPanel;
		public GameObject MainMenuLoginPanel;

		public Transform VRCam;
		/// <summary>
		/// The last* angles hold the camera's euler angles relative to each panel's start* angle
		/// from the previous UpdatePanelsRotation call, so only the per-call change is applied.
		/// </summary>
		private Vector3 lastAngleMainPanel;
		private Vector3 lastAngleAboutPanel;
		private Vector3 lastAngleLoginPanel;
		private Vector3 startAngleMainPanel;
		private Vector3 startAngleAboutPanel;
		private Vector3 startAngleLoginPanel;

		public int AboutPanelCurrentToggle = 0;
		public int AboutPanelPreviousToggle = 0;
		/// <summary>
		/// Stays false until the first ActivateShutter call, which plays the opening fade instead
		/// of the shutter.
		/// </summary>
		private bool gameStarted = false;
      
        //GameEnd
        public GameObject PanelGameEnd;
		public Text RankText;
		public Text HealthText;
		public Text ScoreText;
		public Text HighscoreText;
		public Text GameSessionScoreText;
		public Text EndResultsText;

        public GameObject TextServiceUnavailable;
        public GameObject FBLoginButton;
        public GameObject RetryButton;

        /// <summary>
        /// Set from scaled Time.time when a session starts or restarts, and read when the game-end
        /// results are reported.
        /// </summary>
        public float GameSessionStartTime;

		//Weapon
		public GameObject Weapon;
		public GameObject WeaponModel;

        /// <summary>
        /// Repeats the score request from Start, so OnNetworkStatusCheck refreshes the offline or
        /// login controls again.
        /// </summary>
        public void OnRetryButtonClick()
        {
            DBConnection.Instance.StartCoroutine(DBConnection.Instance.GetScoresMaxMin(OnNetworkStatusCheck));
        }
        public static UIController Instance;
		/// <summary>
		/// Five carousel slots, with index 2 as the selected centre; MoveLeft and MoveRight rotate
		/// the entries, and ListDiffButtonsPos keeps the fixed x of each slot.
		/// </summary>
		public List<GameObject>ListDiffButtons = new List<GameObject>();
		public List<float> ListDiffButtonsPos = new List<float>();
		public bool DrawMonsterHPText = false;

		public enum HitDirection
		{
			Left,
			Right,
			Front,
			Back
		}

		public GameObject BMaskLeft;
		public GameObject BmaskRight;
		public GameObject BMaskTop;
		public GameObject BMaskBottom;

		/// <summary>
		/// Each mask is snapped to full opacity with a zero-length fade and then faded to zero over
		/// one second, ignoring time scale, so a flash still finishes while the game is paused.
		/// </summary>
		public void ShowHit (HitDirection direction)
		{
			switch (direction) {
			case HitDirection.Left:
				BMaskLeft.GetComponent<RawImage> ().CrossFadeAlpha (1f, 0f, true);
				BMaskLeft.GetComponent<RawImage> ().CrossFadeAlpha (0.0f, 1f, true);
				break;

			case HitDirection.Right:
				BmaskRight.GetComponent<RawImage> ().CrossFadeAlpha (1f, 0f, true);
				BmaskRight.GetComponent<RawImage> ().CrossFadeAlpha (0.0f, 1f, true);
				break;

			case HitDirection.Front:
				BMaskTop.GetComponent<RawImage> ().CrossFadeAlpha (1f, 0f, true);
				BMaskTop.GetComponent<RawImage> ().CrossFadeAlpha (0.0f, 1f, true);
				break;

			case HitDirection.Back:
				BMaskBottom.GetComponent<RawImage> ().CrossFadeAlpha (1f, 0f, true);
				BMaskBottom.GetComponent<RawImage> ().CrossFadeAlpha (0.0f, 1f, true);
				break;
			}
		}




		// Use this for initialization
		void Start ()
		{
			Instance = this;
            // The en-US number format is a local copy with "." as its group separator, so 1234567
            // formatted with "N0" shows as 1.234.567.
            nfi.NumberGroupSeparator = ".";
            cDifficultyLvl = 1;
            ChangeUIState(GameController.GameState.MainMenu);
			BMaskLeft.GetComponent<RawImage> ().CrossFadeAlpha (0f, 1f, true);
			BmaskRight.GetComponent<RawImage> ().CrossFadeAlpha (0f, 1f, true);
			BMaskTop.GetComponent<RawImage> ().CrossFadeAlpha (0f, 1f, true);
			BMaskBottom.GetComponent<RawImage> ().CrossFadeAlpha (0f, 1f, true);

			startAngleAboutPanel = MainMenuAboutPanel.transform.localEulerAngles;
			startAngleMainPanel = MainMenuBasePanel.transform.localEulerAngles;
			startAngleLoginPanel = MainMenuLoginPanel.transform.localEulerAngles;

			// Records each slot's start x by index, so ListDiffButtonsPos must already hold one
			// entry per button. Update later glides whichever button sits in slot i toward this x.
			for (int i = 0; i < ListDiffButtons.Count; i++) {
				ListDiffButtonsPos [i] = ListDiffButtons [i].transform.localPosition.x;
			}

			// -1 marks that no about page was selected before.
			AboutPanelPreviousToggle = -1;

			AboutPanelActiveToggle = AboutPanelToggles [0];
			RankText.text = "?";
			// OnDBDataLoaded fills the rank and highscore texts when DBConnection raises this
			// event; until then the rank shows "?".
			DBConnection.Instance.DBDataLoaded += new EventHandler (OnDBDataLoaded);
            DBConnection.Instance.StartCoroutine(DBConnection.Instance.GetScoresMaxMin(OnNetworkStatusCheck));
		}

    
        /// <summary>
        /// Callback of GetScoresMaxMin. Offline, it shows the unavailable text and retry button and
        /// only refreshes the Facebook menus for the current login state; online, it shows the
        /// login button and initializes Facebook.
        /// </summary>
        public void OnNetworkStatusCheck()
        {
            Debug.Log("Network status checked");
            TextServiceUnavailable.SetActive(!DBConnection.Instance.NetworkAvailable);
            RetryButton.SetActive(!DBConnection.Instance.NetworkAvailable);
            FBLoginButton.SetActive(DBConnection.Instance.NetworkAvailable);
            if (DBConnection.Instance.NetworkAvailable)
            {
                FBHolder.Instance.Init();
            } else
            {
                FBHolder.Instance.DealWithFBMenus(FB.IsLoggedIn);
            }
        }

		public void OnDBDataLoaded (object sender, EventArgs e)
		{
			// Uses plain ToString here, whereas UpdateHighscoreText applies the N0 grouping
			// format.
			RankText.text = LeaderboardUIController.Instance.PlayerRank.ToString ();
			HighscoreText.text = GameController.Instance.LastHighscore.ToString ();
		}

		//Additional state logic hooks

		public void ActivateShutter ()
		{
			Debug.Log ("Shutter Active");
				
			// The first call plays "Fade_fast" on the shutter; every later call restarts the
			// "Shutter" clip from its beginning.
			if (!gameStarted) {
				ScreenShutter.GetComponent<Animation> ().Play ("Fade_fast");

				gameStarted = true;
			} else {
				if (ScreenShutter.GetComponent<Animation> ().isPlaying) {
					ScreenShutter.GetComponent<Animation> ().Stop ();
					ScreenShutter.GetComponent<Animation> ().Play ("Shutter");
				}

				ScreenShutter.SetActive (true);
				ScreenShutter.GetComponent<Animation> ().Play ("Shutter");
			}
			//Used to switch in between state, play in-out animation
		}

		public void RotateWorldCanvas ()
		{
			// Only the camera's yaw is copied, so the world canvas turns to the horizontal viewing
			// direction and stays upright whatever the head pitch or roll.
			CanvasWorld.transform.rotation = Quaternion.Euler (0, VRCamera.transform.localEulerAngles.y, 0);
		}

		public void OnDifficultyMoveLeftClick ()
		{
			// The left arrow rotates the list toward higher indices, so the button from slot 1
			// becomes the centre.
			MoveRight ();
		}

		public void OnDifficultyMoveRightClick ()
		{
			MoveLeft ();
		}

		public void SelectAboutTogglePrevious ()
		{
			// Wraps around: with three toggles, stepping back from 0 selects 2.
			AboutPanelPreviousToggle = AboutPanelCurrentToggle;
			AboutPanelCurrentToggle--;
			if (AboutPanelCurrentToggle < 0)
				AboutPanelCurrentToggle = AboutPanelToggles.Count - 1;
			AboutPanelToggles [AboutPanelCurrentToggle].isOn = true;
			AboutPanelSetActiveGroup ();
		}

		public void OnRestartButtonClick ()
		{
			PanelGameEnd.GetComponent<Animation> ().Play ("Fade");

			// Unlike OnStartButtonClick, SetupSpawner is not called again before the spawner
			// restarts.
			GameController.Instance.KillAllMonsters ();
			GameController.Instance.StartNewGame ();
			CacheState = GameController.GameState.Game;
			EnemySpawner.Instance.RestartSpawner ();
			GameSessionStartTime = Time.time;
			ActivateShutter ();
		}

		public void OnMainMenuButtonClick ()
		{
			PausedPanel.GetComponent<Animation> ().Play ("Fade");
			PanelGameEnd.GetComponent<Animation> ().Play ("Fade");
			GameController.Instance.Unpause();
            // Both triggers are cleared first so that a still-pending "fade out" cannot fire after
            // the "fade in" set here.
            GameController.Instance.SFXMusicAnimator.ResetTrigger("fade in");
            GameController.Instance.SFXMusicAnimator.ResetTrigger("fade out");
            GameController.Instance.SFXMusicAnimator.SetTrigger("fade in");
            EnemySpawner.Instance.StopSpawn ();
			GameController.Instance.KillAllMonsters ();
			CacheState = GameController.GameState.MainMenu;
			ActivateShutter ();

		}

		public void OnResumeButtonClick ()
		{
			// Reuses the pause toggle, so it unpauses only when the game is currently paused.
			OnPauseGameClick ();
		}

		public void OnPauseGameClick ()
		{
			Debug.Log ("Pause Clicked");
			RotateWorldCanvas ();
			GameController.Instance.Pause = !GameController.Instance.Pause;
			// A time scale of 0 also freezes Time.time and Time.deltaTime, so the carousel glide
			// and session timing stop while paused.
			Time.timeScale = GameController.Instance.Pause ? 0 : 1;
			PausedPanel.SetActive (GameController.Instance.Pause);
			PauseButton.SetActive (!GameController.Instance.Pause);
			
		}

		public void SelectAboutToggleNext ()
		{
			AboutPanelPreviousToggle = AboutPanelCurrentToggle;
			AboutPanelCurrentToggle++;
			if (AboutPanelCurrentToggle > AboutPanelToggles.Count - 1)
				AboutPanelCurrentToggle = 0;
			AboutPanelToggles [AboutPanelCurrentToggle].isOn = true;
			AboutPanelSetActiveGroup ();
		}

		public void AboutPanelSetActiveGroup ()
		{
			AboutPanelActiveToggle = AboutPanelToggles [AboutPanelCurrentToggle];
			// The previous group fades out and the current one plays "Show". An inactive group is
			// first activated, and only then is a page-view event sent with the page index in slot
			// 2.
			AboutPanelGroups [AboutPanelPreviousToggle].GetComponent<Animation> ().Play ("Fade_fast");
			if (AboutPanelGroups [AboutPanelCurrentToggle].activeSelf) {
				AboutPanelGroups [AboutPanelCurrentToggle].GetComponent<Animation> ().Stop ("Fade_fast");
				AboutPanelGroups [AboutPanelCurrentToggle].GetComponent<Animation> ().Play ("Show");
			} else {
				AboutPanelGroups [AboutPanelCurrentToggle].SetActive (true);
				AboutPanelGroups [AboutPanelCurrentToggle].GetComponent<Animation> ().Play ("Show");
				string[] about_panel_params = new string[10];
				about_panel_params [0] = "Page";
				about_panel_params [1] = "View";
				about_panel_params [2] = AboutPanelCurrentToggle.ToString ();
                FibrumAPIEvents.Instance.SendCustomEvent(FDPCustomEvent.EventType.SettingStateChanged, about_panel_params, string.Empty);
            }
		}

		// Update is called once per frame
		void Update ()
		{
			if (Input.GetKeyDown (KeyCode.N)) {
				SelectAboutTogglePrevious ();
			}

			if (Input.GetKeyDown (KeyCode.M)) {
				SelectAboutToggleNext ();
			}
			// Each frame moves every button about 3 × deltaTime of the remaining distance toward
			// its slot's x, keeping y and z, which gives an eased slide after a carousel rotation.
			for (int i = 0; i < ListDiffButtons.Count; i++) {
				ListDiffButtons [i].transform.localPosition = Vector3.Lerp (ListDiffButtons [i].transform.localPosition, new Vector3 (ListDiffButtonsPos [i], ListDiffButtons [i].transform.localPosition.y, ListDiffButtons [i].transform.localPosition.z), Time.deltaTime * 3);

			}

			// dir runs from the camera to the button, so the button's forward axis points away
			// from the viewer along that line.
			Vector3 dir = PauseButton.transform.position - VRCam.position;
			PauseButton.transform.rotation = Quaternion.LookRotation (dir.normalized, Vector3.up);
		}

		private void SetDiffButtonsInactive ()
		{
			// Dims every slot to 20% white and shows it; the caller then hides the slot that
			// wrapped around and brightens the new centre.
			ListDiffButtons.ForEach (delegate(GameObject obj) {
				obj.GetComponent<Text> ().color = new Color (1f, 1f, 1f, 0.2f);
				obj.SetActive (true);
			});
		}

		private void SetupDifficulty ()
		{
			// Only the centre slot's label decides the difficulty; any text other than the three
			// names leaves the sprite and level unchanged.
			switch (ListDiffButtons [2].GetComponent<Text> ().text) {
			case "Easy":
				DiffucultyGlowImage.sprite = DiffucultySprites [0];
				cDifficultyLvl = 0;
				break;
			case "Normal":
				DiffucultyGlowImage.sprite = DiffucultySprites [1];
				cDifficultyLvl = 1;
				break;
			case "Hard":
				DiffucultyGlowImage.sprite = DiffucultySprites [2];
				cDifficultyLvl = 2;
				break;



			}
		}

		private void MoveLeft ()
		{
			SetDiffButtonsInactive ();
			// Before rotating, the button in slot 4 is relabelled from the current centre label
			// (for example Normal gives Easy); after the shift it sits in slot 3, next to the new
			// centre.
			switch (ListDiffButtons [2].GetComponent<Text> ().text) {
			case "Easy":
				ListDiffButtons [4].GetComponent<Text> ().text = "Hard";
				break;
			case "Normal":
				ListDiffButtons [4].GetComponent<Text> ().text = "Easy";
				break;
			case "Hard":
				ListDiffButtons [4].GetComponent<Text> ().text = "Normal";
				break;


			}		
			GameObject obj0 = ListDiffButtons [0];
			GameObject obj1 = ListDiffButtons [1];
			GameObject obj2 = ListDiffButtons [2];
			GameObject obj3 = ListDiffButtons [3];
			GameObject obj4 = ListDiffButtons [4];
			ListDiffButtons [0] = obj1;
			ListDiffButtons [1] = obj2;
			ListDiffButtons [2] = obj3;
			ListDiffButtons [3] = obj4;
			// Slot 0 wraps around to slot 4 and is hidden, and the old slot 3 becomes the centre.
			ListDiffButtons [4] = obj0;
			ListDiffButtons [4].SetActive (false);


			//Reset selected
			ListDiffButtons [2].GetComponent<Text> ().color = Color.white;

			SetupDifficulty ();
		}

		private void MoveRight ()
		{
			SetDiffButtonsInactive ();
			// Mirror of MoveLeft: slot 0 is relabelled (Normal gives Hard) and ends in slot 1
			// after the shift.
			switch (ListDiffButtons [2].GetComponent<Text> ().text) {
			case "Easy":
				ListDiffButtons [0].GetComponent<Text> ().text = "Normal";
				break;
			case "Normal":
				ListDiffButtons [0].GetComponent<Text> ().text = "Hard";
				break;
			case "Hard":
				ListDiffButtons [0].GetComponent<Text> ().text = "Easy";
				break;
		
			}
			GameObject obj0 = ListDiffButtons [0];
			GameObject obj1 = ListDiffButtons [1];
			GameObject obj2 = ListDiffButtons [2];
			GameObject obj3 = ListDiffButtons [3];
			GameObject obj4 = ListDiffButtons [4];
			ListDiffButtons [0] = obj4;
			ListDiffButtons [1] = obj0;
			ListDiffButtons [2] = obj1;
			ListDiffButtons [3] = obj2;
			ListDiffButtons [4] = obj3;
			// Slot 4 wraps to slot 0 and is hidden, and the old slot 1 becomes the centre.
			ListDiffButtons [0].SetActive (false);

			//Reset selected
			ListDiffButtons [2].GetComponent<Text> ().color = Color.white;
			SetupDifficulty ();
		}

		private void UpdatePanelsRotation ()
		{
			//MainPage
			Vector3 delta = lastAngleMainPanel - (VRCam.eulerAngles - startAngleMainPanel);
			MainMenuBasePanel.transform.localEulerAngles = new Vector3 (0, MainMenuBasePanel.transform.localEulerAngles.y + delta.y, 0);
			lastAngleMainPanel = VRCam.eulerAngles - startAngleMainPanel;
			//AboutPage
			Vector3 delta1 = lastAngleAboutPanel - (VRCam.eulerAngles - startAngleAboutPanel);
			MainMenuAboutPanel.transform.localEulerAngles = new Vector3 (0, MainMenuAboutPanel.transform.localEulerAngles.y + delta1.y, 0);
			lastAngleAboutPanel = VRCam.eulerAngles - startAngleAboutPanel;
			//LoginPage
			Vector3 delta2 = lastAngleLoginPanel - (VRCam.eulerAngles - startAngleLoginPanel);
			MainMenuLoginPanel.transform.localEulerAngles = new Vector3 (0, MainMenuLoginPanel.transform.localEulerAngles.y + delta2.y, 0);
			lastAngleLoginPanel = VRCam.eulerAngles - startAngleLoginPanel;
		}


		public void UpdateHPBar ()
		{
			// With 30 health and a maximum of 100 the bar fills to 0.3; negative health gives 0
			// and overheal gives 1.
			HpBarImage.fillAmount = Mathf.Clamp ((float)GameController.Instance.PlayerHealth / GameController.Instance.maxHealth, 0f, 1f);
		}

		public void UpdateHighscoreText ()
		{
            HighscoreText.text = GameController.Instance.LastHighscore.ToString("N0", nfi);
        }

		public void SetPlayerHealth ()
		{
			HealthText.text = GameController.Instance.PlayerHealth.ToString ();
		}

		public void SetPlayerScore ()
		{
			ScoreText.text = GameController.Instance.GameSessionScore.ToString("N0", nfi);
		}

		public void UpdateUIState ()
		{
			// Restores the alpha of the pause and end panels, which the button handlers fade out,
			// before the cached state is applied.
			PausedPanel.GetComponent<CanvasGroup> ().alpha = 1;
			PanelGameEnd.GetComponent<CanvasGroup> ().alpha = 1;
			ChangeUIState (CacheState);
		}

		public void ChangeUIState (GameController.GameState state)
		{
			// The game state is written and the game unpaused before any panels change, so every
			// transition starts from a running game.
			GameController.Instance.CurrentGameState = state;

			//Make sure to unpause when transitioning to new states

			GameController.Instance.Unpause ();

			if (state == GameController.GameState.MainMenu) {
				Debug.Log ("Main Menu Active");
				RotateWorldCanvas ();
				// Plays the opening fade only on the first entry to the main menu, which happens
				// from Start.
				if (!gameStarted)
					ActivateShutter ();
				UpdateHighscoreText ();
			}

			if (state == GameController.GameState.GameEnd) {
				RotateWorldCanvas ();
                GameSessionScoreText.text = GameController.Instance.GameSessionScore.ToString("N0", nfi);
                NewRecordTag.SetActive (GameController.Instance.CheckForNewRecord ());

                // One line per count: total kills, the four per-enemy kill counts, then the bonus
                // total.
                EndResultsText.text =
					GameController.Instance.GetTotalSessionKills () + "\n"
					+ GameController.Instance.SessionWitchKills + "\n"
					+ GameController.Instance.SessionBlacksmithKills + "\n"
					+ GameController.Instance.SessionCountessKills + "\n"
					+ GameController.Instance.SessionMartyrKills + "\n" +
					GameController.Instance.SessionBonusesTotal;
				// Both analytics arrays have ten slots; only the first four are filled and the
				// rest stay null.
				string[] session_params = new string[10];
				session_params [0] = "Scores";
				session_params [1] = "Score&Time";
				session_params [2] = GameController.Instance.GameSessionScore.ToString ();
				// The session length comes from GameSessionStartTime, which OnStartButtonClick
				// and OnRestartButtonClick set. It is measured in scaled time, so time spent paused
				// does not count.
				session_params [3] = (Time.time - GameSessionStartTime).ToString ();
				FibrumAPIEvents.Instance.SendCustomEvent (FDPCustomEvent.EventType.PopupOpened, session_params, string.Empty);
				string[] results_params = new string[10];
				results_params [0] = "Scores2";
				results_params [1] = "Bonuses&Kills";
				results_params [2] = GameController.Instance.SessionBonusesTotal.ToString ();
				// Kill counts are joined with commas in the same enemy order as the results text.
				results_params [3] = GameController.Instance.SessionWitchKills + "," + GameController.Instance.SessionBlacksmithKills + "," + GameController.Instance.SessionCountessKills + "," + GameController.Instance.SessionMartyrKills;
				FibrumAPIEvents.Instance.SendCustomEvent (FDPCustomEvent.EventType.PopupViewed, results_params, string.Empty);
			}
			// Each panel is shown only for its state, and the menu panels have their alpha reset
			// to 1 because OnStartButtonClick fades them.
			MainMenuBasePanel.SetActive (state == GameController.GameState.MainMenu);
			MainMenuAboutPanel.SetActive (state == GameController.GameState.MainMenu);
			MainMenuLoginPanel.SetActive (state == GameController.GameState.MainMenu);
			MainMenuBasePanel.GetComponent<CanvasGroup> ().alpha = 1;
			MainMenuLoginPanel.GetComponent<CanvasGroup> ().alpha = 1;
			MainMenuAboutPanel.GetComponent<CanvasGroup> ().alpha = 1;
			PanelGameEnd.SetActive (state == GameController.GameState.GameEnd);

			PlayerCanvas.SetActive (state == GameController.GameState.Game);

			//Weapon
			Weapon.SetActive (state == GameController.GameState.Game);
			WeaponModel.SetActive (state == GameController.GameState.Game);

			//Pause
			PauseButton.SetActive (state == GameController.GameState.Game);
			PausedPanel.SetActive (false);

			// Zero-duration fades hide all hit masks at once, so no flash carries over into the
			// new state.
			BMaskLeft.GetComponent<RawImage> ().CrossFadeAlpha (0f, 0f, true);
			BmaskRight.GetComponent<RawImage> ().CrossFadeAlpha (0f, 0f, true);
			BMaskTop.GetComponent<RawImage> ().CrossFadeAlpha (0f, 0f, true);
			BMaskBottom.GetComponent<RawImage> ().CrossFadeAlpha (0f, 0f, true);


		}

		public void OnAboutToggleChanged (Toggle cToggle)
		{
			// FindIndex returns -1 for a toggle that is not in AboutPanelToggles.
			AboutPanelPreviousToggle = AboutPanelToggles.FindIndex (a => a == AboutPanelActiveToggle);
			AboutPanelCurrentToggle = AboutPanelToggles.FindIndex (a => a == cToggle);
			AboutPanelActiveToggle = cToggle;
			AboutPanelSetActiveGroup ();
		}

		public void OnStartButtonClick ()
		{
			Debug.Log ("Start!");
			MainMenuBasePanel.GetComponent<Animation> ().Play ("Fade");
			MainMenuLoginPanel.GetComponent<Animation> ().Play ("Fade");
			MainMenuAboutPanel.GetComponent<Animation> ().Play ("Fade");
			CacheState = GameController.GameState.Game;
			GameController.Instance.StartNewGame ();
			// The spawner is configured for the selected difficulty before it restarts.
			EnemySpawner.Instance.SetupSpawner (cDifficultyLvl);
			EnemySpawner.Instance.RestartSpawner ();
			string[] param = new string[10];
			param [0] = "Difficulty";
			string diffLevel = string.Empty;
			// Levels 0 to 2 map to their labels; any other value sends an empty string. Slot 1 of
			// the event array stays null.
			switch (cDifficultyLvl) {
			case 0:
				diffLevel = "Easy";
				break;

			case 1:
				diffLevel = "Normal";
				break;
			case 2:
				diffLevel = "Hard";
				break;
			}

			param [2] = diffLevel;
			FibrumAPIEvents.Instance.SendCustomEvent (FDPCustomEvent.EventType.LevelStarted, param, string.Empty);
			GameSessionStartTime = Time.time;
			ActivateShutter ();			
		}
}
