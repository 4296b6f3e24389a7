/*
 * Runs a ghost boss that circles the player's camera and readies a set of spawned hands to attack,
 * one at a time. Awake creates the hands along with a ListShooted flag list of the same length.
 * ChangeState(Move) installs MovePosition as CurrentMoveState; MovePosition alternates idle and
 * orbit phases, readies the next hand each time BehaviourTimer passes, and starts the fade-out
 * once SetLastHand has armed the exit timer. The boss gets the "enemy" tag only if every
 * ListShooted flag is true when SetLastHand runs. Damage accumulates per frame in TakeDamage until
 * the Die state disables the collider and schedules destruction, and OnDestroy then releases the
 * boss from EnemySpawner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Босс "Призрак"
/// </summary>
public class BossGhost : Monster
{
    private AudioSource aSource;

    public float MinBehaviourTime;
    public float MaxBehaviourTime;
    public GameObject BossHandPrefab;//Префаб рук босса
    public int HandsCount;
    public int CurrentHand;
    /// <summary>
    /// Filled in Awake with one hand per entry, in spawn order; CurrentHand indexes into it when
    /// MovePosition readies a hand.
    /// </summary>
    public List<GameObject> ListHands = new List<GameObject>();
    public List<Vector3> HandsAttackPositions = new List<Vector3>();
    /// <summary>
    /// One flag per hand, index-matched with ListHands and starting false; SetLastHand needs all of
    /// them true before the boss is tagged "enemy".
    /// </summary>
    public List<bool> ListShooted = new List<bool>();
    /// <summary>
    /// Orbit direction, set to -1 or 1 in MovePosition; it multiplies the time step added to
    /// moveTimer.
    /// </summary>
    public float DirMovement;
    /// <summary>
    /// Phase accumulator for the orbit: its sine drives the radius, and a tenth of it is the angle
    /// around the camera.
    /// </summary>
    private float moveTimer;
    /// <summary>
    /// Absolute time at which MovePosition next toggles between idling and orbiting.
    /// </summary>
    public float IdleTimer;
    private Vector3 targetPos;

    /// <summary>
    /// Exit is armed by SetLastHand, ExitTimer is the time the fade starts, and exitState makes the
    /// fade run only once.
    /// </summary>
    public float TimeToExit;
    public float ExitTimer;
    public bool Exit;
    public bool exitState;

    // Use this for initialization
    void Awake()
    {
        SpawnBossHands();
        DirMovement = 1;
        // The first idle/orbit switch happens 4–10 s after spawn.
        SetIdleTimer();
        aSource = GetComponent<AudioSource>();
    }

    void SpawnBossHands()
    {
        for (int i=0;i<HandsCount;i++)
        {
            // Each hand starts at the boss's position with identity rotation and unit scale, and
            // gets the boss transform as its TargetTransform.
            GameObject go = Instantiate(BossHandPrefab);
            go.transform.position = transform.position;
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.GetComponent<BossHand>().TargetTransform = transform;
            ListHands.Add(go);
            ListShooted.Add(false);
        }
        // Shows the hand count on a TextMesh reached by a fixed child path; Find returns null if
        // that path no longer exists.
        transform.Find("boss@idle/health_1/handsnum").GetComponent<TextMesh>().text = HandsCount.ToString();
    }

    void OnDestroy()
    {
        // Removes this boss from EnemySpawner's count and list, and clears its boss flag, whenever
        // the object is destroyed.
        EnemySpawner.Instance.CurrentEnemyCount--;
        EnemySpawner.Instance.Enemies.Remove(this);
        EnemySpawner.Instance.BossSpawned = false;
    }

    //Выбор действия монстра из анимации
    public void SetBehaviour(Monster.Behaviour newBehaviour)
    {
        // Only records the behaviour; both switch cases are empty, so all per-behaviour work
        // happens in MovePosition.
        CMonsterBehaviour = newBehaviour;
        switch (newBehaviour)
        {
            case Monster.Behaviour.Floating:
                break;
            case Monster.Behaviour.Engaged:
                break;
        }
    }

    //Случайные движения
    IEnumerator GetRandomPosition()
    {
        // Movement stays blocked for 1–3 s, then a point up to 4 units away on x and z from the
        // current position is chosen.
        blockMovement = true;
        yield return new WaitForSeconds(Random.Range(1f, 3f));
        PositionToMove = transform.position + new Vector3(Random.Range(-4f, 4f), 0, Random.Range(-4f, 4f));
        blockMovement = false;
    }

    //Смена состояния призрака
    public override void ChangeState(Monster.MonsterState newState)
    {
        CMonsterState = newState;
        switch (CMonsterState)
        {
            case Monster.MonsterState.Move:
                // The looping source starts only if it is silent, so re-entering Move does not
                // restart it.
                if (!aSource.isPlaying)
                    aSource.Play();
                AudioSource.PlayClipAtPoint(AudioBank.Instance.ClipsEnemyShared[0], transform.position);
                AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.EnemyAudioList[3].ClipsApperance), transform.position);
                MonsterAnimatorBase.SetTrigger("spawn");
                MonsterAnimator.SetTrigger("idle");
                Debug.Log("State: Move");
                // BehaviourTimer sets when MovePosition readies the first hand.
                BehaviourTimer = Time.time + Random.Range(MinBehaviourTime, MaxBehaviourTime);
                SetBehaviour(Behaviour.Floating);
                CurrentMoveState = MovePosition;
                break;

            case Monster.MonsterState.Attack:
                WeaponController.Instance.lastEnemy = null;
                Debug.Log("State: Attack");
                CurrentMoveState = MoveStateEmpty;
                break;

            case Monster.MonsterState.Dodge:
                Debug.Log("State: Dodge");
                float randomOffset = Random.Range(2f, 6f);
                // lastHitPos is in local space, so a hit on the left side (x < 0) pushes the boss
                // 2–6 units to its right and vice versa, plus up to 1 unit up or down; the three
                // curves ease each axis there over 0.6 s from now.
                targetMovementPos = transform.position + (lastHitPos.x<0? transform.right * randomOffset: -transform.right * randomOffset) + transform.up * Random.Range(-1f, 1f);
                float time = 0.6f;
                DodgeAnimationCurveX = AnimationCurve.EaseInOut(Time.time, transform.position.x, Time.time + time, targetMovementPos.x);
                DodgeAnimationCurveY = AnimationCurve.EaseInOut(Time.time, transform.position.y, Time.time + time, targetMovementPos.y);
                DodgeAnimationCurveZ = AnimationCurve.EaseInOut(Time.time, transform.position.z, Time.time + time, targetMovementPos.z);
                CurrentMoveState = MoveSideways;
                break;

            case Monster.MonsterState.Die:

                CompassController.Instance.UpdateCompassTargets();
                if (aSource.isPlaying)
                    aSource.Stop();
                AudioSource.PlayClipAtPoint(AudioBank.Instance.ClipsEnemyShared[0], transform.position);
                AudioSource.PlayClipAtPoint(AudioBank.Instance.EnemyAudioList[3].ClipsDeath[0], transform.position);
                WeaponController.Instance.BlockMonsterAttack = gameObject;
                WeaponController.Instance.lastEnemy = null;

                Debug.Log("State: Die");
                MonsterAnimatorBase.SetTrigger("die");
                CurrentMoveState = MoveStateEmpty;
                // Disabling the collider stops further hits from registering on the dying boss.
                gameObject.GetComponent<BoxCollider>().enabled = false;
                // Integer Random.Range(0, 2) returns 0 or 1, so a bonus drops half the time.
                int random = Random.Range(0, 2);
                if (random > 0)
                    Instantiate(BonusPrefab, transform.position, Quaternion.identity);
                GameController.Instance.SessionWitchKills++;
                PlayerAddScore();
                // Destruction follows in 2 s unless OnDeathAnimationEnd destroys the object
                // sooner.
                Destroy(gameObject, 2f);
                break;
        }
    }

    //Анимация смерти закончилась
    public void OnDeathAnimationEnd()
    {
        Debug.Log("Animation end, destroying gameobject");
        Destroy(gameObject);
    }

    void MoveStateEmpty()
    {
        //do nothing
    }

    //Нанесение урона
    public override void TakeDamage(object hitPosVector)
    {
        // Once dying, further hits are ignored, so the Die branch with its sounds, score and bonus
        // runs only once.
        if (CMonsterState == MonsterState.Die)
            return;
        // Damage is scaled by frame time, so health drains per second of continuous hitting: with
        // DamageFactor 10, a 0.02 s frame removes 0.2.
        Health -= Time.deltaTime*GameController.Instance.DamageFactor;
        // The hit point is stored in local space so the Dodge branch can pick a side.
        lastHitPos = transform.InverseTransformPoint((Vector3)hitPosVector);
        if (Health < 1)
        {
            ChangeState(Monster.MonsterState.Die);
        }
    }

    public void SetIdleTimer()
    {
        IdleTimer = Time.time + Random.Range(4f, 10f);
    }

    public void SetLastHand()
    {
        // Arms the exit countdown whatever the flags say; the fade starts TimeToExit seconds later
        // if MovePosition is still running.
        ExitTimer = Time.time + TimeToExit;
        Exit = true;
        Debug.Log("<color=red>Boss: </color>Last Hand");
        bool allShot = true;
        // Any false flag leaves the tag unchanged.
        foreach (var s in ListShooted)
        {
            if (!s)
                allShot = false;
        }

        if (allShot)
        {
            Debug.Log("<color=red>Boss: </color>All hands shooted, enable to attack");
            gameObject.tag = "enemy";
        }
    }
    
    //Движение к игроку
    public override void MovePosition()
    {
        PositionToMove = VRCamT.position;
        
        switch (CMonsterBehaviour)
        {
            case Monster.Behaviour.Floating:
                // Each time BehaviourTimer passes, the hand at CurrentHand gets its index and is
                // readied, and the behaviour switches to Engaged, where this method does nothing
                // more; once Exit is armed, no new hand is readied.
                if (Time.time>BehaviourTimer && !Exit)
                {
                    MonsterAnimator.ResetTrigger("runleft");
                    MonsterAnimator.ResetTrigger("runright");
                    SetBehaviour(Monster.Behaviour.Engaged);
                    MonsterAnimator.SetTrigger("attackbegin");
                    MonsterAnimator.ResetTrigger("idle");
                    BehaviourTimer = Time.time + Random.Range(MinBehaviourTime, MaxBehaviourTime);
                    ListHands[CurrentHand].GetComponent<BossHand>().HandIndex = CurrentHand;
                    ListHands[CurrentHand].GetComponent<BossHand>().PrepareToAttack();
                    CurrentHand++;
                    // When CurrentHand reaches HandsCount, the hand just readied is flagged
                    // IsLastHand: with 3 hands, the third dispatch marks ListHands[2].
                    if (CurrentHand == HandsCount)
                        ListHands[CurrentHand - 1].GetComponent<BossHand>().IsLastHand = true;
                }

                // Fades and destroys the boss once after the exit delay, playing the second death
                // clip.
                if (Exit && Time.time>ExitTimer && !exitState)
                {
                    exitState = true;
                    MonsterAnimatorBase.SetTrigger("fade");
                    AudioSource.PlayClipAtPoint(AudioBank.Instance.EnemyAudioList[3].ClipsDeath[1], transform.position);
                    Destroy(gameObject, 2f);
                }
                

                if (Time.time>IdleTimer)
                {
                    SetIdleTimer();
                    // Each IdleTimer expiry flips the phase: a blocked (idle) boss starts
                    // orbiting, and an orbiting boss goes idle.
                    if (blockMovement)
                    {
                        blockMovement = false;
                        // Integer Random.Range(-1, 1) yields -1 or 0, and Mathf.Sign(0) is 1, so
                        // the direction is -1 or 1 with equal chance.
                        DirMovement = Mathf.Sign(Random.Range(-1, 1));
                        if (DirMovement < 0)
                        {
                            MonsterAnimator.SetTrigger("runleft");
                        }
                        else
                        {
                            MonsterAnimator.SetTrigger("runright");
                        }
                        MonsterAnimator.ResetTrigger("idle");
                    }
                    else
                    {
                        blockMovement = true;
                        MonsterAnimator.ResetTrigger("runleft");
                        MonsterAnimator.ResetTrigger("runright");
                        MonsterAnimator.SetTrigger("idle");
                        
                    }
                }

                if (!blockMovement)
                {
                    moveTimer += Time.deltaTime * DirMovement;
                    // (sin + 1) × 3 spans 0–6, and the clamp keeps the radius between 4 and 6: sin
                    // = 0 gives 3, raised to 4, while sin = 1 gives 6.
                    float rad = Mathf.Clamp((Mathf.Sin(moveTimer) + 1) * 3 , 4f, 6f);
                    // The angle is a tenth of moveTimer, so a full circle takes about 63 s of
                    // orbiting; the height follows the camera.
                    targetPos = new Vector3(VRCamT.position.x + rad * Mathf.Cos(moveTimer*0.1f), VRCamT.position.y, VRCamT.position.z + rad * Mathf.Sin(moveTimer*0.1f));
                }

                // The Lerp also runs while idle, easing toward the last target; before the first
                // orbit frame, targetPos is still the zero vector.
                transform.position = Vector3.Lerp(transform.position,targetPos, Time.deltaTime*MoveSpeed);
                
                break;
            case Monster.Behaviour.Engaged:
                
                break;
        }
    }

    public override void AttackPlayer()
    {
        // Passing the boss position lets GameController show which side the hit came from.
        GameController.Instance.TakeDamage(DamageAmount, transform.position , VRCamT);
    }

    public override void MoveSideways() { }
    public override void TargetPositionReached() { }

    public override void Knockback() { }
}
