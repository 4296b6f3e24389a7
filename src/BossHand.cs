/*
 * Drives one of a boss's hands through three movement phases on top of the shared Monster state
 * machine. Monster.Start enters Move, where Init randomizes the orbit and MovePosition circles the
 * hand around TargetTransform. A call to PrepareToAttack switches to Engaged: the hand settles
 * beside the boss, and SetHandActive arms it and starts the AttackTime countdown. When that
 * countdown expires the hand flies at the camera. Reaching the camera ends in Attack, which
 * damages the player, and enough damage while armed ends in Die; both update the boss's BossGhost
 * counters and text and destroy the hand.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHand : Monster
{
    /// <summary>
    /// Looping hand sound, assigned in Init, so SetHandState must not reach Engaged or AttackPlayer
    /// before ChangeState(Move) has run.
    /// </summary>
    AudioSource aSource;
    /// <summary>
    /// Seconds between the hand being armed in SetHandActive and its lunge at the player.
    /// </summary>
    public float AttackTime;
    public Image TargetArrows;
    /// <summary>
    /// Half-width, on each axis, of the random box around the boss used by GetRandomPosition.
    /// </summary>
    public float RndRangeValue;
    public Transform TargetTransform;
    public float speed;
    public float rad;
    public float MultHeight;
    public float RotSpeeed;
    public float AmplitudeY;

    private Vector3 startPos;
    private Vector3 midPos;
    private Vector3 targetPos;

    private float startDistance;
    private Vector3 perp;
    private float startTime;
    /// <summary>
    /// Set when the hand is armed; TakeDamage ignores hits until then, and MovePosition checks the
    /// fire timer only while it is set.
    /// </summary>
    public bool AttackActive;
    public bool MakeDamage;
    private Vector3 RandomPreparePos;
    public Image ProgressSignImage;
    float timeStarted;
    /// <summary>
    /// Latches so SetHandActive runs once per approach, even though the hand keeps hovering within
    /// 0.5 units of its prepare point.
    /// </summary>
    bool targetReached;
    /// <summary>
    /// Latches the lunge so the fire triggers and the sound pause happen once.
    /// </summary>
    bool isShot;
    public bool IsLastHand;
    public int HandIndex;

    public enum HandMovementStates
    {
        FlyAround,
        Engaged,
        AttackPlayer
    }

    public HandMovementStates CHandMState = HandMovementStates.FlyAround;

    /// <summary>
    /// Records the sub-state and handles only the looping sound: Engaged starts it if silent,
    /// AttackPlayer pauses it, and FlyAround leaves it as it is.
    /// </summary>
    public void SetHandState(HandMovementStates newState)
    {
        CHandMState = newState;

        switch (newState)
        {
            case HandMovementStates.FlyAround:
                break;
            case HandMovementStates.Engaged:
                if (!aSource.isPlaying)
                {
                    aSource.Play();
                }
                break;
            case HandMovementStates.AttackPlayer:
                if (aSource.isPlaying)
                {
                    aSource.Pause();
                }
                break;
        }
    }

    /// <summary>
    /// Begins the approach to the boss; arming waits until MovePosition sees the hand within 0.5
    /// units of its prepare point.
    /// </summary>
    public void PrepareToAttack()
    {
        SetHandState(HandMovementStates.Engaged);
        MonsterAnimatorBase.SetTrigger("engaged");
        MonsterAnimator.SetTrigger("prepare");
    }

    /// <summary>
    /// Arms the hand: the boss plays its wait animation, the target arrows appear, BehaviourTimer
    /// gets the AttackTime deadline, and the object is tagged enemy (MovePosition clears the tag
    /// again within 2 units of the camera).
    /// </summary>
    public void SetHandActive()
    {
        TargetTransform.gameObject.GetComponent<Monster>().MonsterAnimator.SetTrigger("attackwait"); 
        BehaviourTimer = Time.time + AttackTime;
        TargetArrows.gameObject.SetActive(true);
        timeStarted = Time.time;
        AttackActive = true;
        gameObject.tag = "enemy";
    }

    /// <summary>
    /// Picks a point 1.5 units above the boss, offset by up to RndRangeValue on each axis; for
    /// RndRangeValue 0.5 the height offset falls between 1.0 and 2.0.
    /// </summary>
    Vector3 GetRandomPosition()
    {
        return TargetTransform.position + new Vector3(
                Random.Range(-RndRangeValue, RndRangeValue),
                1.5f + Random.Range(-RndRangeValue, RndRangeValue),
                Random.Range(-RndRangeValue, RndRangeValue));
    }

    /// <summary>
    /// Runs on each entry into Move: fetches the audio source and re-rolls the orbit speed (0.5 to
    /// 1 radian per second), bob height and bob frequency, so each hand moves differently.
    /// </summary>
    void Init()
    {
        aSource = GetComponent<AudioSource>();
        speed = Random.Range(0.5f, 1.0f);
        targetPos = GetRandomPosition();
        midPos = (transform.position + (((targetPos - transform.position).normalized) * 5));
        startPos = transform.position;
        perp = midPos;      
        startTime = Time.time;

        MultHeight = Random.Range(0.1f, 0.5f);
        AmplitudeY = Random.Range(1.0f, 2.0f);

        // A side offset of 1.0 to 1.1 with a random sign puts the hand left or right of the boss,
        // 1.0 to 1.1 up, in the boss's local space (converted by TransformPoint in MovePosition).
        RandomPreparePos = new Vector3(Random.Range(1.0f, 1.1f) * Mathf.Sign(Random.Range(-1.0f, 1.0f)), Random.Range(1.0f, 1.1f), 0);
    }

    public override void ChangeState(MonsterState newState)
    {
        CMonsterState = newState;
        switch (CMonsterState)
        {
            case MonsterState.Move:
                Init();
                SetHandState(HandMovementStates.FlyAround);
                CurrentMoveState = MovePosition;
                break;
            // Reached when the lunging hand gets within 0.5 units of the camera; the empty move
            // state stops further motion, and AttackPlayer applies the hit.
            case MonsterState.Attack:
                if (aSource.isPlaying)
                {
                    aSource.Stop();
                }
                Debug.Log("Attack Hand Sound!");
                CurrentMoveState = MoveStateEmpty;
                AttackPlayer();
                break;
            case MonsterState.Dodge:
                break;
            case MonsterState.Die:
                if (aSource.isPlaying)
                {
                    aSource.Stop();
                }
                // Besides the hand's own death effects, this case sets the boss idle and floating,
                // blocks its movement, and records this hand as shot in ListShooted.
                AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.EnemyAudioList[3].ClipsOther), transform.position);
                MonsterAnimatorBase.SetTrigger("die");
                TargetArrows.CrossFadeAlpha(0.0f, 0.15f, true);
                TargetTransform.gameObject.GetComponent<Monster>()
                .MonsterAnimator.SetTrigger("damage");
                TargetTransform.gameObject.GetComponent<BossGhost>().SetIdleTimer();
                TargetTransform.gameObject.GetComponent<BossGhost>().blockMovement = true;
                TargetTransform.gameObject.GetComponent<BossGhost>()
                    .SetBehaviour(Behaviour.Floating);
                WeaponController.Instance.BlockMonsterAttack = gameObject;
                WeaponController.Instance.lastEnemy = null;


                Debug.Log("State: Die");
                CurrentMoveState = MoveStateEmpty;
                GetComponent<BoxCollider>().enabled = false;

                // Shows the hands remaining by index. For example, with HandsCount 4, losing the
                // hand at index 1 shows 2.
                TargetTransform.Find("boss@idle/health_1/handsnum")
                    .GetComponent<TextMesh>().text = (TargetTransform.gameObject
                                                         .GetComponent<BossGhost>().HandsCount - (HandIndex + 1)).ToString();
                TargetTransform.gameObject.GetComponent<BossGhost>().ListShooted[HandIndex] = true;

                if (IsLastHand)
                {
                    TargetTransform.gameObject.GetComponent<BossGhost>().SetLastHand();
                }

                // Random.Range with int bounds excludes the upper one, so bonusRate is 0 or 1 and
                // a bonus drops half the time.
                int bonusRate = Random.Range(0, 2);
                if (bonusRate > 0)
                {
                    Instantiate(BonusPrefab, transform.position, Quaternion.identity);
                }

                PlayerAddScore();
                Destroy(gameObject, 2.0f);
                break;
        }
    }

    void MoveStateEmpty()
    {
    }

    /// <summary>
    /// Damage accrues per frame of contact: each call removes Time.deltaTime times DamageFactor.
    /// With DamageFactor 20, a hand at Health 10 dies after just under half a second of continuous
    /// hits, once Health drops below 1.
    /// </summary>
    public override void TakeDamage(object hitPosVector)
    {
        if (CMonsterState == MonsterState.Die)
        {
            return;
        }

        if (!AttackActive)
        {
            return;
        }

        Health -= Time.deltaTime * GameController.Instance.DamageFactor;
        lastHitPos = transform.InverseTransformPoint((Vector3)hitPosVector);

        if (Health < 1)
        {
            ChangeState(MonsterState.Die);
        }
    }

    public override void MoveSideways()
    {
        
    }

    public override void MovePosition()
    {
   
        // Fires once when the AttackTime countdown passes: hand and boss play their attack
        // animations, the arrows fade out, and the sub-state switches to AttackPlayer.
        if (AttackActive)
        {
            if (Time.time > BehaviourTimer && !isShot)
            {
                Debug.Log("Fire!");
                isShot = true;
                MonsterAnimator.SetTrigger("attack");
                MonsterAnimatorBase.SetTrigger("fade");
                TargetTransform.gameObject.GetComponent<Monster>().MonsterAnimator.SetTrigger("attackfire");
                TargetArrows.CrossFadeAlpha(0.0f, 0.15f, true);
                SetHandState(HandMovementStates.AttackPlayer);
            }
        }

        Vector3 targetRotPos = Vector3.zero;
   
        switch (CHandMState)
        {
            case HandMovementStates.FlyAround:
                // The point orbits the boss at radius rad and angle Time.time*speed, with a
                // vertical bob of MultHeight at frequency AmplitudeY. The Lerp with
                // Time.deltaTime*3 chases that moving point, closing about 5% of the gap per frame
                // at 60 fps.
                targetRotPos = new Vector3(
                TargetTransform.position.x + ((rad) * Mathf.Cos(Time.time * speed)),
                TargetTransform.position.y + ((Mathf.Sin(Time.time * AmplitudeY)) * MultHeight),
                TargetTransform.position.z + ((rad) * Mathf.Sin(Time.time * speed)));

                transform.position = Vector3.Lerp(transform.position,targetRotPos, (Time.deltaTime * 3.0f));

                transform.rotation = Quaternion.Lerp(transform.rotation,
                     Quaternion.LookRotation((targetRotPos - transform.position).normalized), (Time.deltaTime * RotSpeeed));
                break;
            case HandMovementStates.Engaged:
                    // The prepare point follows the boss because it is converted from local space
                    // every frame; meanwhile the hand turns to face the camera.
                    targetRotPos = TargetTransform.TransformPoint(RandomPreparePos);
                    var dist = Vector3.Distance(transform.position, targetRotPos);

                    if (dist < 0.5f && !targetReached)
                    {
                        targetReached = true;
                        SetHandActive();
                    }

                    transform.position = Vector3.Lerp(transform.position,targetRotPos, (Time.deltaTime * 1.0f));

                    transform.rotation = Quaternion.Lerp(transform.rotation,
                     Quaternion.LookRotation((VRCamT.position - transform.position).normalized), (Time.deltaTime * 1.0f));
                break;
            case HandMovementStates.AttackPlayer:
                var dist2 = Vector3.Distance(transform.position, VRCamT.position);
                
                // Within 2 units the tag is cleared, and within 0.5 units the hit lands.
                if (dist2 < 2.0f)
                {
                    gameObject.tag = "Untagged";
                }
                if (dist2 < 0.5f)
                {
                    ChangeState(MonsterState.Attack);
                }


                targetRotPos = VRCamT.position;

                // A rate of 5 closes about 8% of the gap per frame at 60 fps, faster than the
                // other phases.
                transform.position = Vector3.Lerp(transform.position,targetRotPos, (Time.deltaTime * 5.0f));

                transform.rotation = Quaternion.Lerp(transform.rotation,
                     Quaternion.LookRotation((targetRotPos - transform.position).normalized), (Time.deltaTime * 2.0f));

                break;
        }
     
        
      
    }

    public override void TargetPositionReached()
    {
       
    }

    /// <summary>
    /// Applies a successful hit: the boss plays its success animation and goes idle and floating,
    /// and the player takes DamageAmount from the hand's forward direction. The hands counter is
    /// rewritten the same way as on Die, and the hand is destroyed a second later.
    /// </summary>
    public override void AttackPlayer()
    {
        if (IsLastHand)
        {
            TargetTransform.gameObject.GetComponent<BossGhost>().SetLastHand();
        }
        TargetTransform.gameObject.GetComponent<Monster>().MonsterAnimator.SetTrigger("attacksuccess");
        TargetTransform.gameObject.GetComponent<BossGhost>().SetIdleTimer();
        TargetTransform.gameObject.GetComponent<BossGhost>().SetBehaviour(Behaviour.Floating);
        GameController.Instance.TakeDamage(DamageAmount, transform.forward, VRCamT.GetChild(0));
        AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.PlayerSounds.ClipsPlayerHits), transform.position);
        TargetTransform.Find("boss@idle/health_1/handsnum").GetComponent<TextMesh>()
            .text = (TargetTransform.gameObject.GetComponent<BossGhost>().HandsCount-(HandIndex+1)).ToString();
        Debug.Log(HandIndex);
        Destroy(gameObject, 1.0f);
    }

    public override void Knockback()
    {
    
    }
}
