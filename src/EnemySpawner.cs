using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns monsters around the player while a game runs: a Countess each interval and, every Nth
/// spawn, the boss, up to the most enemies alive that the difficulty level allows.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    public static EnemySpawner Instance;
    public GameObject FastGhostPrefab;
    public GameObject BossGhostPrefab;
    //Per difficulty level: 0 Easy, 1 Normal, 2 Hard
    public float[] SpawnIntervals;
    public int[] MaxEnemiesAlive;
    public int BossEveryNthSpawn;
    public float SpawnDistance;
    public Vector3 PlayerViewDirection;
    public int CurrentEnemyCount;
    public bool BossSpawned;
    public List<Monster> Enemies = new List<Monster>();

    private float spawnInterval;
    private int maxEnemies;
    private bool spawning;
    private float nextSpawnTime;
    private int spawnCount;
    private Transform VRCamT;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        VRCamT = FindObjectOfType<VRCamera>().transform;
    }

    public void SetupSpawner(int level)
    {
        spawnInterval = SpawnIntervals[level];
        maxEnemies = MaxEnemiesAlive[level];
    }

    public void RestartSpawner()
    {
        spawnCount = 0;
        nextSpawnTime = Time.time + spawnInterval;
        spawning = true;
    }

    public void StopSpawn()
    {
        spawning = false;
    }

    void Update()
    {
        if (!spawning || Time.time < nextSpawnTime)
        {
            return;
        }
        nextSpawnTime = Time.time + spawnInterval;
        if (CurrentEnemyCount < maxEnemies)
        {
            Spawn();
        }
    }

    void Spawn()
    {
        spawnCount++;
        bool boss = !BossSpawned && spawnCount % BossEveryNthSpawn == 0;
        // A random direction within 90 degrees either side of where the player looks.
        Vector3 view = PlayerViewDirection.magnitude > 0.01f ? PlayerViewDirection.normalized : Vector3.forward;
        Vector3 dir = Quaternion.Euler(0, Random.Range(-90f, 90f), 0) * view;
        GameObject go = Instantiate(boss ? BossGhostPrefab : FastGhostPrefab, VRCamT.position + dir * SpawnDistance, Quaternion.LookRotation(-dir));
        BossSpawned |= boss;
        Enemies.Add(go.GetComponent<Monster>());
        CurrentEnemyCount++;
        CompassController.Instance.UpdateCompassTargets();
    }
}
