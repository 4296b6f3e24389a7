using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every sound of the game, grouped by who makes it.
/// </summary>
public class AudioBank : MonoBehaviour
{
    [System.Serializable]
    public class PlayerAudio
    {
        public AudioClip[] ClipsDeath;
        //0 explosion, 1 health, 2 score x2, 3 attack
        public AudioClip[] ClipsBonuses;
        public AudioClip[] ClipsWeaponStart;
        public AudioClip[] ClipsPlayerHits;
    }

    [System.Serializable]
    public class EnemyAudio
    {
        public AudioClip[] ClipsApperance;
        public AudioClip[] ClipsAttack;
        public AudioClip[] ClipsDeath;
        public AudioClip[] ClipsOther;
    }

    public static AudioBank Instance;
    public PlayerAudio PlayerSounds;
    public AudioClip[] ClipsEnemyShared;
    public AudioClip[] ClipsEnemyBurns;
    //One entry per monster kind: 1 is the Countess, 3 the boss
    public List<EnemyAudio> EnemyAudioList = new List<EnemyAudio>();

    void Awake()
    {
        Instance = this;
    }

    public AudioClip GetAudioClip(AudioClip[] clips)
    {
        return clips[Random.Range(0, clips.Length)];
    }
}
