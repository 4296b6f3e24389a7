// The scene that Unity would load, built in code: every object the scripts name, with their
// inspector fields set. Art is blank placeholders: named textures, sprites and sound clips. The
// buttons are kept here, each with the method its onClick calls; a click reaches only an active one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.FibrumAPI.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Build passes Create to Engine.Load instead of calling it, so Head and Buttons are filled only
/// when Engine runs that callback. Click, Look, Aim and Show all read them and so depend on it
/// having run.
/// </summary>
public class Scene
{
    // The layer of what the weapon's ray can hit: monsters, their hands and bonuses.
    private const int TargetLayer = 9;

    /// <summary>
    /// Each key is a button's GameObject and its value is the component and method name that Click
    /// invokes by reflection. Button() adds the entries. Several buttons share a method: two call
    /// OnMainMenuButtonClick and three call OnAboutToggleChanged. For those, the active state or an
    /// object name tells them apart.
    /// </summary>
    public readonly Dictionary<GameObject, (MonoBehaviour target, string method)> Buttons = new Dictionary<GameObject, (MonoBehaviour, string)>();
    /// <summary>
    /// Set by Create; Look, Aim and Show dereference it.
    /// </summary>
    public VRCamera Head;

    public static Scene Build(string scoreServiceUrl)
    {
        var scene = new Scene();
        // The lambda captures the new Scene, so Create fills this same instance that is returned.
        Engine.Load(() => scene.Create(scoreServiceUrl));
        return scene;
    }

    // Clicks the active button whose onClick calls the method (the one named objectName, if given).
    public bool Click(string method, string objectName = null)
    {
        // When nothing matches, FirstOrDefault yields a default pair whose Key is null, and the
        // next line tests for that. For example, "click OnAboutToggleChanged AboutToggle1" reaches
        // only the second About toggle, provided it is active in the hierarchy.
        var button = Buttons.FirstOrDefault(b => b.Key.activeInHierarchy && b.Value.method == method && (objectName == null || b.Key.name == objectName));
        if (button.Key == null)
            return false;
        // Only the About toggles carry a Toggle. Switching it on before the call means the handler
        // sees it as selected.
        var toggle = button.Key.GetComponent<Toggle>();
        if (toggle != null)
            toggle.isOn = true;
        // The argument list follows the handler's arity. A handler with no parameters gets null
        // arguments; otherwise the toggle is passed as the single argument, and it is null for a
        // button without one.
        var m = button.Value.target.GetType().GetMethod(method);
        m.Invoke(button.Value.target, m.GetParameters().Length == 0 ? null : new object[] { toggle });
        return true;
    }

    // Turns the head: yaw to the right and pitch up, in degrees.
    public void Look(float yaw, float pitch)
    {
        Head.Yaw = yaw;
        Head.Pitch = pitch;
    }

    // The yaw and pitch that turn the head toward a point.
    public (float yaw, float pitch) Aim(Vector3 target)
    {
        // The direction from the head to the point gives the answer. Yaw is atan2(x, z), so 0 is
        // straight along +z and 90 is +x. Pitch is atan2(y, horizontal distance). For the Clawmob
        // at (4, 1.5, 12) and the head at (0, 1.5, 0), d is (4, 0, 12), which gives yaw 18.4 and
        // pitch 0.
        var d = target - Head.transform.position;
        return (Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, Mathf.Atan2(d.y, (float)Math.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg);
    }

    // What the screen shows: buttons, texts, images and panels, and the objects one can aim at.
    public string Show()
    {
        var lines = new List<string>();
        // Each component adds at most one line through the else-if chain, in whatever order the
        // engine returns them.
        foreach (var c in Object.FindObjectsOfType<Component>())
        {
            var name = c.gameObject.name;
            // Matching on the Transform lists each button exactly once, since a GameObject has one
            // Transform. Toggles also print their name, because Click needs it to tell the three
            // apart.
            if (c is Transform && Buttons.TryGetValue(c.gameObject, out var b))
                lines.Add("[button] " + name + ": click " + b.method + (c.GetComponent<Toggle>() != null ? " " + name : ""));
            else if (c is Text text && text.text != "")
                lines.Add("[text] " + name + ": " + text.text);
            else if (c is Graphic g && !(c is Text) && g.canvasAlpha > 0.01f)
                lines.Add("[image] " + name + (c is Image i && i.fillAmount < 1 ? string.Format(CultureInfo.InvariantCulture, " {0:P0}", i.fillAmount) : ""));
            else if (c is CanvasGroup group && group.alpha > 0.01f)
                lines.Add("[panel] " + name);
            else if (c is BoxCollider box && box.enabled)
            {
                // An enabled box prints the exact "look" command that aims at it. The Clawmob, for
                // instance, prints "[enemy] Clawmob: look 18 0, 12.6 m", since the square root of
                // 16 + 144 is 12.65.
                var (yaw, pitch) = Aim(box.transform.position);
                lines.Add(string.Format(CultureInfo.InvariantCulture, "[{0}] {1}: look {2:F0} {3:F0}, {4:F1} m", c.tag, name,
                    yaw, pitch, Vector3.Distance(box.transform.position, Head.transform.position)));
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// The rig is made first because the weapon, the HUD, GameController and UIController all point
    /// at it. The single VRCamera component added here is what BonusItem, CompassController and
    /// EnemySpawner look up with FindObjectOfType.
    /// </summary>
    private void Create(string scoreServiceUrl)
    {
        // The rig is a root object, so its local position is its world position: eye height 1.5 m
        // at the origin.
        var rig = Make("VRCamera", null, new Vector3(0, 1.5f, 0));
        Head = rig.AddComponent<VRCamera>();
        Make("Head", rig.transform);
        var weapon = Make("Weapon", rig.transform);
        weapon.AddComponent<AudioSource>();
        var wc = weapon.AddComponent<WeaponController>();
        var model = Make("WeaponModel", rig.transform);
        wc.AttackGlow = Make("AttackGlow", weapon.transform).transform;
        // The beam starts 0.2 m right, 0.2 m down and 0.5 m ahead of the weapon's origin.
        wc.BeamStart = Make("BeamStart", weapon.transform, new Vector3(0.2f, -0.2f, 0.5f)).transform;
        wc.LineRBase = Make("BeamBase", weapon.transform).AddComponent<LineRenderer>();
        wc.LineRAdd = Make("BeamAdd", weapon.transform).AddComponent<LineRenderer>();
        wc.LRBaseLength = 20;
        wc.WLight = Make("WeaponLight", weapon.transform).AddComponent<Light>();
        wc.HitParticleFX = Make("HitParticleFX", weapon.transform);
        wc.PlasmaGunTransform = model.transform;
        wc.VrCamTransform = rig.transform;
        wc.AttackGlowMat = new Material { name = "AttackGlow" };
        wc.BeamBaseMat = new Material { name = "BeamBase" };
        wc.AttackGlowTextures = Art<Texture>("AttackGlow", 2);
        wc.BeamTextures = Art<Texture>("Beam", 2);

        var gcObject = Make("GameController");
        var gc = gcObject.AddComponent<GameController>();
        gc.PlayerHealth = 100;
        gc.DamageBase = 2;
        gc.DamageBonusDuration = 10;
        gc.ScoreX2BonusDuration = 10;
        gc.BonusSpeed = 0.5f;
        gc.SFXMusicAnimator = Make("Music", gcObject.transform).AddComponent<Animator>();
        gc.BonusWaveParticle = Make("BonusWave", gcObject.transform).AddComponent<ParticleSystem>();
        gc.VRCamera = rig;

        var shutter = Make("ScreenShutter");
        var ui = shutter.AddComponent<UIController>();
        var shutterAnimation = shutter.AddComponent<Animation>();
        // Shutter lasts 1 s and fires UpdateUIState at 0.5 s. Animation events go to the scripts
        // on the same object, which here is UIController, so the state switch happens midway
        // through the shutter.
        shutterAnimation.AddClip(Clip(0.5f), "Fade_fast");
        shutterAnimation.AddClip(Clip(1f, (0.5f, "UpdateUIState")), "Shutter");
        ui.ScreenShutter = shutter;
        ui.VRCamera = rig;
        ui.VRCam = rig.transform;
        ui.Weapon = weapon;
        ui.WeaponModel = model;

        // The menu canvas shares the rig's start position. The menu panel sits 3 m ahead, About
        // 2.5 m to the left and Login 2.5 m to the right.
        var world = Make("CanvasWorld", null, new Vector3(0, 1.5f, 0));
        ui.CanvasWorld = world;
        var menu = Panel("MainMenuBasePanel", world.transform, new Vector3(0, 0, 3));
        ui.MainMenuBasePanel = menu;
        Button("StartButton", menu.transform, ui, "OnStartButtonClick");
        Button("DifficultyLeftButton", menu.transform, ui, "OnDifficultyMoveLeftClick");
        Button("DifficultyRightButton", menu.transform, ui, "OnDifficultyMoveRightClick");
        // The five labels sit at x = -2 to 2 with only index 2, "Normal", opaque. Its neighbours
        // are Easy at -1 and Hard at 1, and the outer two repeat Hard and Easy beyond them.
        var labels = new[] { "Hard", "Easy", "Normal", "Hard", "Easy" };
        for (int i = 0; i < labels.Length; i++)
        {
            var label = Label("Difficulty" + i, menu.transform, labels[i]);
            label.transform.localPosition = new Vector3(i - 2, 0.5f, 0);
            label.color = new Color(1, 1, 1, i == 2 ? 1 : 0.2f);
            ui.ListDiffButtons.Add(label.gameObject);
            ui.ListDiffButtonsPos.Add(0);
        }
        ui.DiffucultyGlowImage = Make("DifficultyGlow", menu.transform).AddComponent<Image>();
        // Art names the three sprites Difficulty1 to Difficulty3.
        ui.DiffucultySprites = Art<Sprite>("Difficulty", 3);
        ui.HighscoreText = Label("HighscoreText", menu.transform, "");
        ui.RankText = Label("RankText", menu.transform, "");
        var pulse = Make("StartPulse", menu.transform);
        pulse.AddComponent<Image>();
        pulse.AddComponent<MeshRenderer>().material = new Material { name = "StartPulse" };
        pulse.AddComponent<alphaPulse>();

        var about = Panel("MainMenuAboutPanel", world.transform, new Vector3(-2.5f, 0, 2));
        ui.MainMenuAboutPanel = about;
        ui.AboutPanelToggleGroup = about.AddComponent<ToggleGroup>();
        var pages = new List<GameObject>();
        // Only page 0 starts active and only toggle 0 starts on, so the visible page and the
        // selected toggle agree at start.
        for (int i = 0; i < 3; i++)
        {
            var page = Panel("AboutPage" + i, about.transform, Vector3.zero);
            // Show fades a page in over 0.25 s. Fade_fast fades it out and then deactivates it.
            page.GetComponent<Animation>().AddClip(Fade(0.25f, 0, 1, false), "Show");
            page.GetComponent<Animation>().AddClip(Fade(0.25f, 1, 0, true), "Fade_fast");
            Label("AboutText" + i, page.transform, "About, page " + (i + 1));
            page.SetActive(i == 0);
            pages.Add(page);
            // Button registers the object first, and the Toggle is added to that same object, so
            // Click finds it with GetComponent.
            var toggle = Button("AboutToggle" + i, about.transform, ui, "OnAboutToggleChanged").AddComponent<Toggle>();
            toggle.isOn = i == 0;
            ui.AboutPanelToggles.Add(toggle);
        }
        ui.AboutPanelGroups = pages.ToArray();
        Button("AboutPreviousButton", about.transform, ui, "SelectAboutTogglePrevious");
        Button("AboutNextButton", about.transform, ui, "SelectAboutToggleNext");

        var login = Panel("MainMenuLoginPanel", world.transform, new Vector3(2.5f, 0, 2));
        ui.MainMenuLoginPanel = login;
        var fb = Make("FBHolder").AddComponent<FBHolder>();
        // The login button's target is the FBHolder on its own object, not UIController.
        ui.FBLoginButton = Button("FBLoginButton", login.transform, fb, "Login");
        ui.RetryButton = Button("RetryButton", login.transform, ui, "OnRetryButtonClick");
        ui.TextServiceUnavailable = Label("TextServiceUnavailable", login.transform, "Service unavailable").gameObject;
        // All three login controls start hidden. FBHolder.DealWithFBMenus later shows the login
        // button only while signed out and while DBConnection reports the network available.
        ui.FBLoginButton.SetActive(false);
        ui.RetryButton.SetActive(false);
        ui.TextServiceUnavailable.SetActive(false);

        var paused = Panel("PausedPanel", world.transform, new Vector3(0, 0, 2));
        ui.PausedPanel = paused;
        // Both main-menu buttons call the same method. When both panels are active, the object
        // name picks between them.
        Button("ResumeButton", paused.transform, ui, "OnResumeButtonClick");
        Button("PauseMainMenuButton", paused.transform, ui, "OnMainMenuButtonClick");
        var end = Panel("PanelGameEnd", world.transform, new Vector3(0, 0, 2));
        ui.PanelGameEnd = end;
        ui.GameSessionScoreText = Label("GameSessionScoreText", end.transform, "");
        ui.EndResultsText = Label("EndResultsText", end.transform, "");
        ui.NewRecordTag = Label("NewRecordTag", end.transform, "New record!").gameObject;
        Button("RestartButton", end.transform, ui, "OnRestartButtonClick");
        Button("EndMainMenuButton", end.transform, ui, "OnMainMenuButtonClick");
        ui.PauseButton = Button("PauseButton", world.transform, ui, "OnPauseGameClick");
        ui.PauseButton.transform.localPosition = new Vector3(0, -0.8f, 1.5f);

        // The HUD is a child of the rig, 1 m ahead, so it turns with the head.
        var hud = Make("PlayerCanvas", rig.transform, new Vector3(0, 0, 1));
        ui.PlayerCanvas = hud;
        ui.HpBarImage = Make("HpBar", hud.transform).AddComponent<Image>();
        ui.HealthText = Label("HealthText", hud.transform, "");
        ui.ScoreText = Label("ScoreText", hud.transform, "");
        ui.BonusDamage = Make("BonusDamage", hud.transform);
        ui.BonusDamageCircleImage = Make("BonusDamageCircle", ui.BonusDamage.transform).AddComponent<Image>();
        ui.BonusDamageTimerText = Label("BonusDamageTimer", ui.BonusDamage.transform, "");
        ui.BonusScore = Make("BonusScore", hud.transform);
        ui.BonusScoreCircleImage = Make("BonusScoreCircle", ui.BonusScore.transform).AddComponent<Image>();
        ui.BonusScoreTimerText = Label("BonusScoreTimer", ui.BonusScore.transform, "");
        ui.BMaskLeft = Make("BMaskLeft", hud.transform);
        ui.BmaskRight = Make("BMaskRight", hud.transform);
        ui.BMaskTop = Make("BMaskTop", hud.transform);
        ui.BMaskBottom = Make("BMaskBottom", hud.transform);
        // The RawImage on each of the four masks lets Show list them while they are visible.
        foreach (var mask in new[] { ui.BMaskLeft, ui.BmaskRight, ui.BMaskTop, ui.BMaskBottom })
            mask.AddComponent<RawImage>();
        var arrow = Make("CompassArrow", hud.transform);
        arrow.AddComponent<Image>();
        Make("Compass").AddComponent<CompassController>().Arrow = arrow.transform;

        // One bonus prefab is shared by the Countess, the boss and the boss's hands.
        var bonus = BonusPrefab();
        var spawner = Make("EnemySpawner").AddComponent<EnemySpawner>();
        // Both arrays are indexed by difficulty level, 0 Easy, 1 Normal and 2 Hard, which
        // EnemySpawner.SetupSpawner reads. Easy spawns every 5 s with up to 3 alive; Hard spawns
        // every 3 s with up to 6.
        spawner.SpawnIntervals = new[] { 5f, 4f, 3f };
        spawner.MaxEnemiesAlive = new[] { 3, 4, 6 };
        // EnemySpawner counts actual spawns since RestartSpawner, so the sixth one is the boss
        // unless BossSpawned is already set.
        spawner.BossEveryNthSpawn = 6;
        spawner.SpawnDistance = 10;
        spawner.FastGhostPrefab = CountessPrefab(bonus);
        // The hand prefab is built first because the boss prefab takes it as BossHandPrefab.
        spawner.BossGhostPrefab = BossPrefab(HandPrefab(bonus), bonus);

        var bank = Make("AudioBank").AddComponent<AudioBank>();
        // The bonus clips are listed in the order of AudioBank's index comment: explosion, health,
        // score x2, attack.
        bank.PlayerSounds = new AudioBank.PlayerAudio
        {
            ClipsDeath = Art<AudioClip>("PlayerDeath", 1),
            ClipsBonuses = new[] { "Explosion", "Health", "ScoreX2", "Attack" }.Select(n => new AudioClip { name = "Bonus" + n }).ToArray(),
            ClipsWeaponStart = Art<AudioClip>("WeaponStart", 2),
            ClipsPlayerHits = Art<AudioClip>("PlayerHit", 2)
        };
        bank.ClipsEnemyShared = Art<AudioClip>("EnemyShared", 1);
        bank.ClipsEnemyBurns = Art<AudioClip>("EnemyBurn", 2);
        // The list order follows AudioBank's comment that index 1 is the Countess and 3 the boss.
        foreach (var kind in new[] { "Martyr", "Countess", "Blacksmith", "Boss" })
            bank.EnemyAudioList.Add(new AudioBank.EnemyAudio
            {
                ClipsApperance = Art<AudioClip>(kind + "Appearance", 2),
                ClipsAttack = Art<AudioClip>(kind + "Attack", 2),
                ClipsDeath = Art<AudioClip>(kind + "Death", 2),
                ClipsOther = Art<AudioClip>(kind + "Other", 2)
            });

        Make("FibrumAPI").AddComponent<FibrumAPI>();
        // DBConnection appends "scores" straight onto URL, so the address needs a trailing slash,
        // as Program's default has.
        Make("DBConnection").AddComponent<DBConnection>().URL = scoreServiceUrl;
        Make("LeaderboardUIController").AddComponent<LeaderboardUIController>();

        var collector = Make("SpriteCollector").AddComponent<SpriteCollector>();
        foreach (var state in new[] { "Move", "Attack", "Die" })
            collector.ClawmobStates.Add(new SpriteCollector.StateFrames
            {
                State = state,
                BaseFrames = Art<Texture>("Clawmob" + state, 4),
                GlowFrames = Art<Texture>("ClawmobGlow" + state, 4)
            });
        // This Clawmob is placed directly rather than spawned. EnemySpawner never adds it to
        // Enemies, so the compass does not track it.
        var claw = Make("Clawmob", null, new Vector3(4, 1.5f, 12));
        claw.tag = "enemy";
        claw.layer = TargetLayer;
        claw.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 0.5f);
        var enemy = claw.AddComponent<Enemy>();
        enemy.Health = 5;
        enemy.HPDebug = HPText(claw);
        enemy.Scroller = claw.AddComponent<SpriteScroller>();
        enemy.Scroller.FramesPerSecond = 12;
        enemy.Scroller.BaseRenderer = Make("Base", claw.transform).AddComponent<MeshRenderer>();
        enemy.Scroller.GlowRenderer = Make("Glow", claw.transform).AddComponent<MeshRenderer>();
        enemy.Scroller.BaseRenderer.material = new Material { name = "ClawmobBase" };
        enemy.Scroller.GlowRenderer.material = new Material { name = "ClawmobGlow" };
    }

    private static GameObject BonusPrefab()
    {
        var p = Engine.Prefab("Bonus");
        p.tag = "bonus";
        p.layer = TargetLayer;
        p.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        p.AddComponent<BonusItem>();
        return p;
    }

    private static GameObject CountessPrefab(GameObject bonus)
    {
        var p = Engine.Prefab("Countess");
        p.tag = "enemy";
        p.layer = TargetLayer;
        p.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        var ghost = p.AddComponent<FastGhost>();
        ghost.MonsterAnimator = p.AddComponent<Animator>();
        // The attackplayer trigger plays a 1 s clip whose event calls AttackPlayer at 0.5 s,
        // halfway through.
        ghost.MonsterAnimator.AddTriggerClip("attackplayer", Clip(1f, (0.5f, "AttackPlayer")));
        ghost.MonsterAnimatorBase = Make("Body", p.transform).AddComponent<Animator>();
        ghost.HPDebug = HPText(p);
        ghost.MoveSpeed = 0.3f;
        ghost.Health = 3;
        ghost.DamageAmount = 10;
        ghost.ScoreBonus = 100;
        ghost.DistanceToAttack = 2;
        ghost.DodgeRate = 2;
        ghost.BonusPrefab = bonus;
        return p;
    }

    private static GameObject BossPrefab(GameObject hand, GameObject bonus)
    {
        var p = Engine.Prefab("Boss");
        p.layer = TargetLayer;
        p.AddComponent<AudioSource>();
        p.AddComponent<BoxCollider>().size = new Vector3(1.2f, 1.6f, 0.6f);
        var boss = p.AddComponent<BossGhost>();
        boss.MonsterAnimator = p.AddComponent<Animator>();
        boss.MonsterAnimatorBase = p.AddComponent<Animator>();
        // The die clip fires OnDeathAnimationEnd at 1.5 s, its very last moment.
        boss.MonsterAnimatorBase.AddTriggerClip("die", Clip(1.5f, (1.5f, "OnDeathAnimationEnd")));
        // This builds the path boss@idle/health_1/handsnum under the boss. No reference to the
        // TextMesh is kept here.
        Make("handsnum", Make("health_1", Make("boss@idle", p.transform).transform).transform).AddComponent<TextMesh>();
        boss.HPDebug = HPText(p);
        boss.BossHandPrefab = hand;
        boss.HandsCount = 3;
        boss.MinBehaviourTime = 2;
        boss.MaxBehaviourTime = 4;
        boss.TimeToExit = 15;
        boss.Health = 4;
        boss.MoveSpeed = 0.5f;
        boss.ScoreBonus = 1000;
        boss.DamageAmount = 20;
        boss.BonusPrefab = bonus;
        return p;
    }

    private static GameObject HandPrefab(GameObject bonus)
    {
        var p = Engine.Prefab("BossHand");
        p.layer = TargetLayer;
        p.AddComponent<AudioSource>();
        p.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
        var hand = p.AddComponent<BossHand>();
        hand.MonsterAnimator = p.AddComponent<Animator>();
        hand.MonsterAnimatorBase = Make("Body", p.transform).AddComponent<Animator>();
        hand.TargetArrows = Make("TargetArrows", p.transform).AddComponent<Image>();
        // The hand's target arrows start hidden.
        hand.TargetArrows.gameObject.SetActive(false);
        hand.HPDebug = HPText(p);
        hand.AttackTime = 4;
        hand.RndRangeValue = 1;
        hand.rad = 2;
        hand.RotSpeeed = 2;
        hand.Health = 2;
        hand.DamageAmount = 10;
        hand.ScoreBonus = 200;
        hand.BonusPrefab = bonus;
        return p;
    }

    private static TextMesh HPText(GameObject monster)
    {
        // The HP text floats 1.2 m above the monster's origin.
        var hp = Make("HP", monster.transform, new Vector3(0, 1.2f, 0));
        hp.AddComponent<MeshRenderer>();
        return hp.AddComponent<TextMesh>();
    }

    private static GameObject Make(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        // Passing false keeps the local values as given. A null parent leaves the object at the
        // root, so localPosition is then its world position.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    private static Text Label(string name, Transform parent, string text)
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// This is not static because it writes Buttons. The button is a plain GameObject with no UI
    /// Button component; Click reaches it through the table alone.
    /// </summary>
    private GameObject Button(string name, Transform parent, MonoBehaviour target, string method)
    {
        var button = Make(name, parent);
        Buttons[button] = (target, method);
        return button;
    }

    // A menu panel: a canvas group that its "Fade" clip fades out.
    private static GameObject Panel(string name, Transform parent, Vector3 localPosition)
    {
        var panel = Make(name, parent, localPosition);
        panel.AddComponent<CanvasGroup>();
        // Fade is called with hideAtEnd false, so a faded panel stays active with alpha 0.
        panel.AddComponent<Animation>().AddClip(Fade(0.5f, 1, 0, false), "Fade");
        return panel;
    }

    private static AnimationClip Fade(float length, float from, float to, bool hideAtEnd)
    {
        var clip = Clip(length);
        clip.SetCurve("", typeof(CanvasGroup), "alpha", AnimationCurve.EaseInOut(0, from, length, to));
        if (hideAtEnd)
            clip.SetCurve("", typeof(GameObject), "m_IsActive", AnimationCurve.EaseInOut(length - 0.001f, 1, length, 0));
        return clip;
    }

    private static AnimationClip Clip(float length, params (float time, string function)[] events)
    {
        var clip = new AnimationClip { length = length };
        // Event times are in seconds from the clip's start, and each event names a method to call
        // on the animated object.
        foreach (var e in events)
            clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
        return clip;
    }

    private static T[] Art<T>(string name, int count) where T : Object, new()
    {
        // Names count from 1: Art("Beam", 2) gives Beam1 and Beam2. A count of 0 gives an empty
        // array.
        return Enumerable.Range(1, count).Select(i => new T { name = name + i }).ToArray();
    }
}
