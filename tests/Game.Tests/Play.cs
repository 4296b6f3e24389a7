/*
 * Provides the shared base for every test class. Each instance gets its own prefs path, a service
 * URL on a free loopback port, and a StringWriter that captures console output, which Count reads
 * for exact log lines. Launch resets the Engine before setting the prefs path and building the
 * scene. The other helpers then act through Scene or Engine and step frames, so that the effects
 * can be seen. Dispose restores the console, stops any service and deletes the prefs file.
 * Parallel runs are disabled because the console, the Engine and the singletons are static.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Launches the scene that the host builds, with its own PlayerPrefs file and score service
// address, and plays it through clicks, keys, head turns and frames.
public abstract class Play : IDisposable
{
    /// <summary>
    /// GetTempFileName creates the file, and the constructor deletes it, so each launch starts with
    /// no prefs, as a first session.
    /// </summary>
    protected readonly string PrefsFile = Path.GetTempFileName();
    /// <summary>
    /// The port is free only at the moment FreePort probes it. The service binds to it later, when
    /// it is started.
    /// </summary>
    protected readonly string ServiceUrl = "http://127.0.0.1:" + FreePort() + "/";
    protected readonly StringWriter Output = new StringWriter();
    protected ScoreService Service;
    protected Scene Scene;
    private readonly TextWriter console = Console.Out;

    protected Play()
    {
        File.Delete(PrefsFile);
        // Events, sounds and debug lines all go into Output from here on, and Count reads them
        // from there.
        Console.SetOut(Output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Service is still null when no test started it.
        Service?.Stop();
        File.Delete(PrefsFile);
    }

    protected static GameController Game => GameController.Instance;

    protected static UIController UI => UIController.Instance;

    protected void Launch(bool serviceUp = false)
    {
        // The service is started before the scene is built, so the game can reach it during
        // launch.
        if (serviceUp)
            StartService();
        Engine.Reset();
        Engine.PrefsPath = PrefsFile;
        Scene = Scene.Build(ServiceUrl);
        // One second of frames brings the scene up into the main menu.
        Engine.Run(1);
    }

    protected void StartService()
    {
        Service = new ScoreService(ServiceUrl);
        Service.Start();
    }

    protected void Click(string method, string objectName = null)
    {
        // Scene.Click returns false when no active button calls the method. The object name
        // narrows the choice when several buttons do.
        Assert.True(Scene.Click(method, objectName), "no active button calls " + method);
        Engine.Step();
    }

    protected static void Key(KeyCode key)
    {
        Engine.Press(key);
        Engine.Step();
    }

    // Runs frames until the condition holds; past the given seconds, slowly for up to ten seconds
    // of real time, which pending requests may need.
    protected static void Until(Func<bool> condition, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        // t counts game time frame by frame. With seconds = 4.1 and 1/30 s frames, about 123
        // frames run at full speed, and after that each frame sleeps 5 ms until the stopwatch
        // passes 10 s.
        for (float t = 0; !condition(); t += Engine.FrameTime)
        {
            Assert.True(t < seconds || clock.ElapsedMilliseconds < 10000, "timed out");
            Engine.Step();
            if (t >= seconds)
                Thread.Sleep(5);
        }
    }

    protected void StartGame(string difficultyClick = null)
    {
        if (difficultyClick != null)
            Click(difficultyClick);
        Click("OnStartButtonClick");
        Engine.Run(1);
    }

    protected T Spawn<T>(Vector3 position) where T : Monster
    {
        var spawner = EnemySpawner.Instance;
        // Any Monster type other than BossGhost gets the FastGhost prefab.
        var prefab = typeof(T) == typeof(BossGhost) ? spawner.BossGhostPrefab : spawner.FastGhostPrefab;
        // The monster is turned to face the head.
        var facing = Quaternion.LookRotation(Scene.Head.transform.position - position);
        var monster = Object.Instantiate(prefab, position, facing).GetComponent<T>();
        // The monster is registered with the spawner by hand, so its list and count include it.
        spawner.Enemies.Add(monster);
        spawner.CurrentEnemyCount++;
        Engine.Step();
        return monster;
    }

    protected void AimAt(Component target)
    {
        // Aim gives the yaw and pitch that point the head at the target.
        var (yaw, pitch) = Scene.Aim(target.transform.position);
        Scene.Look(yaw, pitch);
        Engine.Step();
    }

    // Holds the beam on the target until it is done with.
    protected void Burn(Component target, Func<bool> done)
    {
        // The aim is updated every frame, because the target moves. The 900-frame limit equals 30
        // seconds at 30 frames per second.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < 900, "still not done after 30 s");
            AimAt(target);
        }
    }

    // Waits for the spawner's next Countess and burns it to death.
    protected FastGhost BurnACountess()
    {
        Until(() => Object.FindObjectOfType<FastGhost>() != null);
        var ghost = Object.FindObjectOfType<FastGhost>();
        Burn(ghost, () => ghost.CMonsterState == Monster.MonsterState.Die);
        return ghost;
    }

    protected int Count(string text)
    {
        // Lines are trimmed so that \r and padding are ignored, and only exact matches are
        // counted.
        return Output.ToString().Split('\n').Count(l => l.Trim() == text);
    }

    private static int FreePort()
    {
        // Port 0 lets the OS choose a port. The listener is stopped straight away so that the port
        // is free for the service.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
