/*
 * Plays a fast ghost that heads for the player, sidesteps away from hits on a cooldown, and when
 * close enough plays its attack and removes itself. ChangeState, called from Monster.Start and
 * from the per-frame routines, sets up each state's animation, sound and target, and stores the
 * next per-frame routine in CurrentMoveState. Dodge motion runs on eased curves keyed in absolute
 * time and returns to Move through TargetPositionReached. Knockback replaces the routine with a
 * timed arc away from the camera. Destruction, after attacking or dying, is reported to
 * EnemySpawner in OnDestroy.
 */
using UnityEngine;

public class FastGhost : Monster
{
    /// <summary>
    /// Seconds between dodges; TakeDamage pushes nextDodge this far ahead whenever the cooldown has
    /// run out.
    /// </summary>
    public float DodgeRate;
    float nextDodge;

    /// <summary>
    /// Limits the spawn sounds and trigger to the first Move; later entries come back from a dodge.
    /// </summary>
    bool isStarted;

    void OnDestroy()
    {
        EnemySpawner.Instance.CurrentEnemyCount--;
        EnemySpawner.Instance.Enemies.Remove(this);
        Debug.Log("<color=red>Countess destroyed</color>");
    }

    public override void ChangeState(MonsterState newState)
    {
        CMonsterState = newState;
        switch (CMonsterState)
        {
            case MonsterState.Move:
                    if (!isStarted)
                    {
                        AudioSource.PlayClipAtPoint(AudioBank.Instance.ClipsEnemyShared[0], transform.position);
                        AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.EnemyAudioList[1].ClipsApperance), transform.position);
                        MonsterAnimatorBase.SetTrigger("spawn");
                        isStarted = true;
                    }
                // PositionToMove makes Monster.Update turn the ghost toward the camera, and
                // targetMovementPos is where MovePosition drifts; both are at height 1.3 and taken
                // on entry.
                PositionToMove = new Vector3(VRCamT.position.x,
                        1.3f,
                        VRCamT.position.z);
                Debug.Log("State: Move");

                targetMovementPos = new Vector3(VRCamT.position.x,
                        1.3f,
                        VRCamT.position.z);

                CurrentMoveState = MovePosition;
                break;
            case MonsterState.Attack:
                Debug.Log("State: Attack");
                MoveSpeed *= 2;
                CurrentMoveState = MoveStateEmpty;
                MonsterAnimator.SetTrigger("attackplayer");
                MonsterAnimatorBase.SetTrigger("attack");
                AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.EnemyAudioList[1].ClipsAttack), transform.position);
                // The ghost is removed 3 s after starting its attack, and OnDestroy updates the
                // spawner.
                Destroy(gameObject, 3.0f);
                break;
            case MonsterState.Dodge:
                Debug.Log("State: Dodge");

                // Cleared so a trigger set at the end of a previous dodge does not carry into this
                // one.
                MonsterAnimator.ResetTrigger("dodgecomplete");
                var randomOffset = Random.Range(2.0f, 3.0f);

                // A hit with local x below 0 sends the ghost 2 to 3 units to its right and plays
                // dodgeright; any other hit sends it left.
                targetMovementPos = transform.position +
                (lastHitPos.x < 0 ? transform.right * randomOffset :
                                    -transform.right * randomOffset) +
                                    transform.up * Random.Range(-0.1f, 0.1f);

                if(lastHitPos.x < 0)
                {
                    MonsterAnimator.SetTrigger("dodgeright");
                }
                else
                {
                    MonsterAnimator.SetTrigger("dodgeleft");
                } 

                var time = 1.0f;

                // Keys span now to now+1 s, so MoveSideways evaluates the curves with Time.time
                // directly.
                DodgeAnimationCurveX = AnimationCurve.EaseInOut(Time.time,
                    transform.position.x, Time.time + time, targetMovementPos.x);
                DodgeAnimationCurveY = AnimationCurve.EaseInOut(Time.time,
                    transform.position.y, Time.time + time, targetMovementPos.y);
                DodgeAnimationCurveZ = AnimationCurve.EaseInOut(Time.time,
                    transform.position.z, Time.time + time, targetMovementPos.z);

                CurrentMoveState = MoveSideways;
                break;
            case MonsterState.Die:
                CompassController.Instance.UpdateCompassTargets();
                AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.EnemyAudioList[1].ClipsDeath), transform.position);
                AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.ClipsEnemyBurns), transform.position);

                WeaponController.Instance.BlockMonsterAttack = gameObject;
                WeaponController.Instance.lastEnemy = null;

                MonsterAnimator.SetTrigger("die");
                MonsterAnimatorBase.SetTrigger("die");
                Debug.Log("State: Die");
                CurrentMoveState = MoveStateEmpty;
                GetComponent<BoxCollider>().enabled = false;

                int bonusRate = Random.Range(0, 2);
                if (bonusRate > 0)
                {
                    Instantiate(BonusPrefab, transform.position, Quaternion.identity);
                }

                GameController.Instance.SessionCountessKills++;
                PlayerAddScore();

                Destroy(gameObject, 3.0f);
                break;
        }
    }

    void MoveStateEmpty()
    {

    }

    public override void TakeDamage(object hitPosVector)
    {
        if (CMonsterState == MonsterState.Die)
        {
            return;
        }

        // Damage is per frame of contact, scaled by Time.deltaTime. With DamageFactor 30 and
        // Health 31, a ghost dies after a little over one second of sustained hits.
        Health -= Time.deltaTime * GameController.Instance.DamageFactor;
        lastHitPos = transform.InverseTransformPoint((Vector3)hitPosVector);

        if (Health < 1)
        {
            ChangeState(MonsterState.Die);
       }
        else if (Time.time > nextDodge)
        {
            // The cooldown restarts only after it has run out, so with DodgeRate 2 a hit at t=5
            // allows the next dodge after t=7.
            nextDodge = Time.time + DodgeRate;

            MonsterAnimator.ResetTrigger("dodgeleft");
            MonsterAnimator.ResetTrigger("dodgeright");

            // A hit during a dodge or an attack moves the cooldown forward but starts no dodge.
            if (CMonsterState != MonsterState.Dodge && CMonsterState != MonsterState.Attack)
            {
                ChangeState(MonsterState.Dodge);
            }
            
        }
    }

    public override void MovePosition()
    {
        float distToPlayer = Vector3.Distance(VRCamT.position, transform.position);
        // Lerp toward the fixed target slows the ghost as it nears; Attack starts once the ghost
        // is within DistanceToAttack of the camera.
        if (distToPlayer > DistanceToAttack)
        {
            transform.position = Vector3.Lerp(transform.position, targetMovementPos, Time.deltaTime * MoveSpeed * 1.0f);
        }
        else
        {
            ChangeState(MonsterState.Attack);
        }
    }

    public override void MoveSideways()
    {
        transform.position = new Vector3(DodgeAnimationCurveX.Evaluate(Time.time),
            DodgeAnimationCurveY.Evaluate(Time.time), DodgeAnimationCurveZ.Evaluate(Time.time));

        // Hands control back through TargetPositionReached, which retargets the camera position
        // and re-enters Move.
        if (Vector3.Distance(transform.position, targetMovementPos) < 0.5f)
        {
            MonsterAnimator.SetTrigger("dodgecomplete");
            TargetPositionReached();
        }
    }

    public override void TargetPositionReached()
    {
        if (CMonsterState == MonsterState.Dodge)
        {
            targetMovementPos = new Vector3(VRCamT.position.x,
                        1.3f,
                        VRCamT.position.z);

            ChangeState(MonsterState.Move);
        }
    }

	public override void AttackPlayer () {
        AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.PlayerSounds.ClipsPlayerHits), transform.position);
        GameController.Instance.TakeDamage(DamageAmount, transform.forward, VRCamT.GetChild(0));
    }

    public override void Knockback()
    {
        // The target lies 5 units further along the line from the camera through the ghost. The
        // curves are keyed from 0, so UpdateKnockback evaluates them at the time elapsed since
        // EvalTimer.
        var target = transform.position + (transform.position - VRCamT.position).normalized * 5.0f;
        DropAnimationCurveX = new AnimationCurve();
        DropAnimationCurveX.AddKey(0, transform.position.x);
        DropAnimationCurveX.AddKey(Random.Range(1.0f, 1.5f), target.x);

        DropAnimationCurveY = new AnimationCurve();
        DropAnimationCurveY.AddKey(0, transform.position.y);
        var rndY = Random.Range(0.5f, 1.5f);        
        // Y rises by 0.5 to 1.5 at 0.4 to 0.7 s and returns to the start height at 1 to 1.5 s,
        // making an arc; x and z draw their end times separately.
        DropAnimationCurveY.AddKey(Random.Range(0.4f, 0.7f), transform.position.y + rndY);
        DropAnimationCurveY.AddKey(Random.Range(1.0f, 1.5f), transform.position.y);

        DropAnimationCurveZ = new AnimationCurve();
        DropAnimationCurveZ.AddKey(0, transform.position.z);
        DropAnimationCurveZ.AddKey(Random.Range(1.0f, 1.5f), target.z);

        DropAnimationCurveX.SmoothTangents(1, 100);
        DropAnimationCurveY.SmoothTangents(2, 100);
        DropAnimationCurveZ.SmoothTangents(1, 100);
        EvalTimer = Time.time;
        // The large Health cut, followed by TakeDamage, lets the normal death path run when Health
        // falls below 1. CurrentMoveState is assigned afterwards, so the knockback arc replaces
        // whatever routine TakeDamage chose, including Die's empty one.
        Health -= Random.Range(1000f, 1200f);
        TakeDamage(Vector3.zero);
        CurrentMoveState = UpdateKnockback;
    }

    public void UpdateKnockback()
    {
        transform.position = new Vector3(DropAnimationCurveX.Evaluate(Time.time-EvalTimer),
                    DropAnimationCurveY.Evaluate(Time.time - EvalTimer), DropAnimationCurveZ.Evaluate(Time.time - EvalTimer));

        // After 2 s a living ghost returns to MovePosition; a dead one stays where it landed.
        if (Time.time > EvalTimer + 2 && CMonsterState != MonsterState.Die)
        {
            CurrentMoveState = MovePosition;
        }
    }
}
