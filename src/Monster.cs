/*
 * Base for monsters driven by a per-frame state routine. Subclasses implement ChangeState to set
 * CurrentMoveState and the effects of each state. Update runs that routine every frame and then
 * turns the monster toward PositionToMove. Start finds the camera and enters Move.
 */
using UnityEngine;

public abstract class Monster : MonoBehaviour
{
    public enum Behaviour
    {
        Floating,
        Engaged
    }

    public enum MonsterState
    {
        Move,
        Attack,
        Dodge,
        Die
    }

    public TextMesh HPDebug;
    public float MoveSpeed;
    public float FreezeFactor;
    public float Health;
    protected float MaxHealth;

    public Transform VRCamT;

    protected delegate void UpdateState();
    /// <summary>
    /// Per-frame routine chosen by ChangeState; while it is null, Update skips movement.
    /// </summary>
    protected UpdateState CurrentMoveState;

    protected Vector3 lastHitPos;
    protected AnimationCurve DodgeAnimationCurveX;
    protected AnimationCurve DodgeAnimationCurveY;
    protected AnimationCurve DodgeAnimationCurveZ;
    protected Vector3 targetMovementPos = Vector3.zero;

    public int DamageAmount;
    public int ScoreBonus;
    public float DistanceToAttack;
    public MaterialController BSampler;
    public Animator MonsterAnimator;
    public Animator MonsterAnimatorBase;
    public Vector3 PositionToMove;
    public bool blockMovement;
    public GameObject BonusPrefab;

    /// <summary>
    /// ChangeState(Move) runs before MaxHealth is captured, and the HP text is shown only when
    /// UIController's DrawMonsterHPText is set.
    /// </summary>
    protected void Start()
    {
        blockMovement = false;
        VRCamT = FindObjectOfType<VRCamera>().transform;
        ChangeState(MonsterState.Move);
        MaxHealth = Health;
        HPDebug.gameObject.GetComponent<MeshRenderer>().enabled = UIController.Instance.DrawMonsterHPText;    
    }

    public Behaviour CMonsterBehaviour;
    public float BehaviourTimer;
    protected float EvalTimer;

    /// <summary>
    /// Adds ScoreBonus; nothing is scored when no GameController instance exists.
    /// </summary>
    public void PlayerAddScore()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.AddScore(ScoreBonus);
        }
    }

    public void Kill()
    {
        Destroy(gameObject);
    }

    public MonsterState CMonsterState;
    public abstract void ChangeState(MonsterState newState);

    public abstract void TakeDamage(object hitPosVector);

    public abstract void MoveSideways();

    public abstract void MovePosition();

    public abstract void TargetPositionReached();

    public abstract void AttackPlayer();

    public abstract void Knockback();

    #region Knockback Variables
    protected AnimationCurve DropAnimationCurveX;
    protected AnimationCurve DropAnimationCurveY;
    protected AnimationCurve DropAnimationCurveZ;
    #endregion

    private void Update()
    {
        HPDebug.text = string.Format("{0}/{1}", Health, MaxHealth);

        if (CurrentMoveState != null)
        {
            CurrentMoveState();
        }

        if (VRCamT != null)
        {
            // Rotation is eased after the state routine, so it blends with any turn the routine
            // applied. A Lerp rate of 1 per second moves about 1.7% of the way per frame at 60
            // fps.
            var monsterToPlayer = PositionToMove - transform.position;

            transform.rotation = Quaternion.Lerp(transform.rotation,
                     Quaternion.LookRotation(monsterToPlayer.normalized, Vector3.up), Time.deltaTime * 1.0f);
        }
    }
}
