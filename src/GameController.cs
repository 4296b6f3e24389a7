/*
 * Holds the player's session state (health, score, kill tallies and timed bonuses) as a singleton
 * that monsters, UI and bonuses call into. Awake loads the stored highscore and the first-run
 * flag. Start takes the inspector health as the maximum and hooks the analytics init event. Update
 * expires the damage and score bonuses and refreshes their timer widgets. TakeDamage, AddScore and
 * ConsumeBonus change this state and push it to UIController, while StartNewGame resets it and
 * spends one trial. Highscores persist through PlayerPrefs and are passed to DBConnection when
 * beaten.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using System.Collections.Generic;
using Facebook.Unity;
using Assets.FibrumAPI.Scripts;

/// <summary>
/// Всякие game-related параметры, очки, переменные уровня и так далее
/// </summary>
public class GameController : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; other scripts reach the controller through it, so it is unset before that
	/// runs.
	/// </summary>
	public static GameController Instance;
    public int PlayerHealth;
    public int maxHealth;
    public bool GameEnd;
	public int GameSessionScore;
    public int LastHighscore;
    public Transform DebugPlayerTransform;
    public Animator SFXMusicAnimator;
    public float DamageBonusTimeStarted = 0;
    /// <summary>
    /// Absolute Time.time at which the damage bonus ends; DamageBonusTimeStarted and
    /// DamageBonusDuration drive the ring fill.
    /// </summary>
    public float DamageBonusTimer;//Таймер бонуса урона
    public float DamageBonusDuration;//Длительность бонуса урона
    public bool DamageBonusActive;
    public float ScoreBonusTimeStarted = 0;
    public float ScoreX2BonusTimer;
    public float ScoreX2BonusDuration;
    public bool ScoreX2BonusActive;
    public ParticleSystem BonusWaveParticle;
    public float BonusSpeed;
    public bool Pause;

    //Данные сессии
    public int SessionBonusesTotal;//Сколько собрано бонусов
    public int SessionMartyrKills;//Мученики
    public int SessionCountessKills;//Графини
    public int SessionBlacksmithKills;//Кузнецы
    public int SessionWitchKills;//Ведьмы

    public GameObject VRCamera;

    //Fibrum

    public bool Session;

    public enum GameState
    {
        MainMenu,
        Game,
        GameEnd
    }

    public GameState CurrentGameState;

    /// <summary>
    /// Equals DamageBase normally and twice that during an attack bonus; BossGhost scales its
    /// per-frame health loss by it.
    /// </summary>
    public float DamageFactor;
    public float DamageBase;
    /// <summary>
    /// 1 normally, 2 during the score bonus; AddScore truncates it to int.
    /// </summary>
    public float ScoreFactor;
    public float GameStartTime;
    // Use this for initialization
   
    void Awake()
    {
        Instance = this;

        if (PlayerPrefs.HasKey("highscore"))
        {
            LastHighscore = PlayerPrefs.GetInt("highscore", 0);
        }
        else
        {
            PlayerPrefs.SetInt("highscore", 0);
            // The key was missing, so it is created as 0, and LastHighscore takes
            // GameSessionScore, which at this point is its inspector value.
            LastHighscore = GameSessionScore;
        }
        // Reads whether an earlier run set the flag, then sets it, so only the first launch, or
        // one after F11 clears prefs, reports FirstSession.
        Session = System.Convert.ToBoolean(PlayerPrefs.GetInt("Session", 0));
        PlayerPrefs.SetInt("Session", 1);
    }

    IEnumerator playParticleSystem()
    {
        BonusWaveParticle.Play();
        yield return 0;
        // Emission is enabled one frame after Play.
        BonusWaveParticle.enableEmission = true;
    }
    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown(KeyCode.F10))
        {
            // Pausing freezes timeScale, and with it Time.time, so bonus timers do not run down
            // while paused.
            Pause = !Pause;
            if (Pause)
                Time.timeScale = 0;
            else
                Time.timeScale = 1;
        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            Debug.Log("Clearing playerprefs");
            // Wipes every pref, including the highscore and the Session flag.
            PlayerPrefs.DeleteAll();
        }
        if (Input.GetKeyDown(KeyCode.F12))
        {
            // Writes only to prefs; LastHighscore in memory keeps its old value.
            PlayerPrefs.SetInt("highscore", 20000);
        }

        //Бонусы TimeManager
        if (Time.time> DamageBonusTimer && DamageBonusActive) //Бонус закончился
        {
            // On expiry, the base damage factor returns, the widget is hidden and the weapon glow
            // is reset.
            DamageBonusActive = false;
            DamageFactor = DamageBase;
            UIController.Instance.BonusDamage.SetActive(false);
            WeaponController.Instance.SetAttackGlowTexture(true);
        }
        if (DamageBonusActive)
        {
            // The ring empties linearly: with a 10 s duration, 2.5 s in gives 1 − 0.25 = 0.75. The
            // text shows whole seconds left, truncated.
            UIController.Instance.BonusDamageCircleImage.fillAmount = 1f-Mathf.Clamp((Time.time-DamageBonusTimeStarted)/DamageBonusDuration,0f,1f);
            UIController.Instance.BonusDamageTimerText.text = ((int)(DamageBonusTimer - Time.time)).ToString();
        }

        if (ScoreX2BonusActive)
        {
            UIController.Instance.BonusScoreCircleImage.fillAmount = 1f - Mathf.Clamp((Time.time - ScoreBonusTimeStarted) / ScoreX2BonusDuration, 0f, 1f);
            UIController.Instance.BonusScoreTimerText.text = ((int)(ScoreX2BonusTimer - Time.time)).ToString();
        }

        if (Time.time > ScoreX2BonusTimer && ScoreX2BonusActive) //Бонус закончился
        {
            ScoreX2BonusActive = false;
            ScoreFactor = 1;
            UIController.Instance.BonusScore.SetActive(false);
        }

        if (Input.GetKeyDown(KeyCode.K))
            TakeDamage(100, Vector3.forward, UIController.Instance.VRCam.GetChild(0));

	}

    public void Unpause()
    {
        Pause = false;
        Time.timeScale = 1f;
    }

    public void OnAPIInitialized(object sender, System.EventArgs e)
    {
        // Unsubscribes first so the session-start event is sent once per subscription.
        FibrumAPI.InitializedEvent -= OnAPIInitialized;
        // Only the first of the ten parameters is filled.
        string[] eventParams = new string[10];
        eventParams[0] = Session ? "NextSession" : "FirstSession";
        FibrumAPIEvents.Instance.SendCustomEvent(CustomEventType.SessionStart, eventParams, string.Empty);
    }

    void Start()
    {
        DamageFactor = DamageBase;
        ScoreFactor = 1;
        // maxHealth is taken from PlayerHealth's inspector value, so this must run before any
        // damage or healing changes it.
        maxHealth = PlayerHealth;
        SFXMusicAnimator.ResetTrigger("fade in");
        SFXMusicAnimator.ResetTrigger("fade out");
        SFXMusicAnimator.SetTrigger("fade in");
        FibrumAPI.InitializedEvent += OnAPIInitialized;
        GameStartTime = Time.time;
    }

    void OnApplicationQuit()
    {
        string[] eventParams = new string[10];
        eventParams[0] = Session ? "NextSession" : "FirstSession";
        // Play time is scaled Time.time since Start, in seconds, so time paused at timeScale 0 is
        // not counted.
        eventParams[1] = (Time.time - GameStartTime).ToString();
        FibrumAPIEvents.Instance.SendCustomEvent(CustomEventType.PlayTime, eventParams, string.Empty);
    }

    //Сброс данных
    public void StartNewGame()
    {
        // The pre-decrement writes the reduced count back into Trials and passes that same value
        // to SetTrialsData.
        FibrumAPI.Instance.SetTrialsData("default", --FibrumAPI.Instance.Trials["default"]);
        SFXMusicAnimator.ResetTrigger("fade in");
        SFXMusicAnimator.ResetTrigger("fade out");
        SFXMusicAnimator.SetTrigger("fade out");
        Debug.Log("Starting game");
        SessionMartyrKills = 0;
        SessionCountessKills = 0;
        SessionBlacksmithKills = 0;
        SessionWitchKills = 0;
        SessionBonusesTotal = 0;

        GameSessionScore = 0;
        PlayerHealth = maxHealth;
        UIController.Instance.SetPlayerHealth();
        UIController.Instance.SetPlayerScore();
        UIController.Instance.UpdateHPBar();
        UIController.Instance.BonusDamage.SetActive(false);
        UIController.Instance.BonusScore.SetActive(false);
        // The glow is reset only if a damage bonus was running, as in the expiry branch of Update.
        if (DamageBonusActive)
            WeaponController.Instance.SetAttackGlowTexture(true);
        DamageBonusActive = false;
        ScoreX2BonusActive = false;
        DamageFactor = DamageBase;
        ScoreFactor = 1f;
        if (FBHolder.Instance.shouldFireEvent)
        {
            FBHolder.Instance.shouldFireEvent = false;
        }
    }

    //Взятие урона с учетом атаки противника
    public void TakeDamage(int damageAmount, Vector3 monsterPos, Transform playerTransform)
    {
        if (CurrentGameState == GameState.GameEnd)
            return;
        // Health may go below zero; calls made after GameEnd are ignored.
        PlayerHealth -= damageAmount;
        UIController.Instance.SetPlayerHealth();
        GetHitDirection(monsterPos,playerTransform);
        UIController.Instance.UpdateHPBar();
        


        // Death is handled only in the Game state, so damage taken in the main menu lowers health
        // without ending anything.
        if (PlayerHealth < 1 && CurrentGameState==GameState.Game)
        {
            AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.PlayerSounds.ClipsDeath), transform.position);
            Debug.Log("Player is dead!");
            EnemySpawner.Instance.StopSpawn();
            UIController.Instance.ChangeUIState(GameState.GameEnd);
        }
    }

    //Метод, определяющий сторону атаки относительно игрока и показывающий лицевой сетке игрока
    //правую, левую, переднюю или заднюю часть красным
    public void GetHitDirection(Vector3 monsterPos, Transform playerTransform)
    {
        // monsterPos is rotated into the player's local axes as a direction, and the larger of |x|
        // and |z| picks the side: (3, 0, −1) is x-dominant and positive, shown as Left, while
        // (0.5, 0, −2) gives Front.
        Vector3 lpos = playerTransform.InverseTransformDirection(monsterPos);
        if (Mathf.Abs(lpos.x)>Mathf.Abs(lpos.z))
        {
            if (lpos.x<0)
                UIController.Instance.ShowHit(UIController.HitDirection.Right);
            else
                UIController.Instance.ShowHit(UIController.HitDirection.Left);
        }
        else
        {
            if (lpos.z<0)
                UIController.Instance.ShowHit(UIController.HitDirection.Front);
            else
                UIController.Instance.ShowHit(UIController.HitDirection.Back);
        }
    }

	//Прибавление очков в общую сессию
    public void AddScore(int monsterScore)
	{
        // (int)ScoreFactor is applied before the difficulty multiplier: 100 points with x2 active
        // at cDifficultyLvl 1 gives 100 × 2 × 2 = 400.
        GameSessionScore += monsterScore * (int)ScoreFactor*(UIController.Instance.cDifficultyLvl+1);
		UIController.Instance.SetPlayerScore();
	}

	//Получение общего количества убитых противников
	public int GetTotalSessionKills()
	{
		return SessionMartyrKills + SessionCountessKills + SessionBlacksmithKills+ SessionWitchKills;
	}

	//Проверка на новый рекорд
	public bool CheckForNewRecord()
	{
        // Only a strictly higher score counts, and a tie returns false. The record goes to prefs
        // and to DBConnection, which is asked for data only when logged in to Facebook and online.
        if (GameSessionScore > LastHighscore)
        {
            PlayerPrefs.SetInt("highscore", GameSessionScore);
            LastHighscore = GameSessionScore;
            DBConnection.Instance.UserScore = LastHighscore;
            if (FB.IsLoggedIn && DBConnection.Instance.NetworkAvailable)
            {
                DBConnection.Instance.GetData();
            }
            return true;
        }
        return false;
	}

    //Убийство всех противников по требованию
    public void KillAllMonsters()
    {
        var monsters = FindObjectsOfType<Monster>().ToList();
        monsters.ForEach(a => { a.Kill(); });
        // The list is cleared at once; the count drops as each monster's OnDestroy runs at the end
        // of the frame.
        EnemySpawner.Instance.Enemies.Clear();
    }

    //Подбор бонуса
    public void ConsumeBonus(BonusItem bonus)
    {
        // Every pickup is worth 500 base points, scaled like any other score, before its own
        // effect.
        AddScore(500);
        SessionBonusesTotal++;
        switch(bonus.CBonusType)
        {
            case BonusItem.BonusType.HealthBonus:
                AudioSource.PlayClipAtPoint(AudioBank.Instance.PlayerSounds.ClipsBonuses[1], transform.position);    //Play audio clip
                // Adds 15 health, capped at maxHealth.
                PlayerHealth += 15;
                if (PlayerHealth > maxHealth)
                    PlayerHealth = maxHealth;
                UIController.Instance.SetPlayerHealth();
                 UIController.Instance.UpdateHPBar();
                break;
            case BonusItem.BonusType.AttackBonus:
                AudioSource.PlayClipAtPoint(AudioBank.Instance.PlayerSounds.ClipsBonuses[3], transform.position);    //Play audio clip
                // Picking another attack bonus moves the end time to now plus the duration; the
                // factor is set from DamageBase, so it never goes beyond double.
                DamageBonusTimer = Time.time + DamageBonusDuration;
                DamageFactor = DamageBase * 2f;
                WeaponController.Instance.SetAttackGlowTexture(false);
                DamageBonusActive = true;
                UIController.Instance.BonusDamage.SetActive(true);
                DamageBonusTimeStarted = Time.time;
                break;
            case BonusItem.BonusType.Explosion:
                AudioSource.PlayClipAtPoint(AudioBank.Instance.PlayerSounds.ClipsBonuses[0], transform.position);    //Play audio clip
                // Knocks back every monster in the spawner's list and restarts the wave particles
                // from time zero.
                EnemySpawner.Instance.Enemies.ForEach(a => { a.Knockback(); });
                BonusWaveParticle.time = 0;
                BonusWaveParticle.Play(true);
                break;
            case BonusItem.BonusType.ScoreX2Bonus:
                AudioSource.PlayClipAtPoint(AudioBank.Instance.PlayerSounds.ClipsBonuses[2], transform.position);    //Play audio clip
                ScoreX2BonusTimer = Time.time + ScoreX2BonusDuration;
                ScoreFactor = 2;
                ScoreX2BonusActive = true;
                UIController.Instance.BonusScore.SetActive(true);
                ScoreBonusTimeStarted = Time.time;
                break;
        }
        // The bonus object is destroyed whatever its type.
        Destroy(bonus.gameObject);
    }

}
