/*
 * Runs a sprite-based enemy that walks toward the player, stops to attack once close, sidesteps
 * when hit, and dies after as many hits as its starting Health. ExecuteStates is the single entry
 * point for each state change: it picks the sprite set from SpriteCollector and stores the
 * per-frame routine in CurrentState, which Update calls every frame. States change only from
 * inside those routines or from TakeDamage. Start runs ExecuteStates so that CurrentState is set
 * before Update first calls it.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public enum MonsterType
    {
        Normal,
        Tank,
        Fast,
        Boss
    }

    public enum MovementType
    {
        Straight,
        Floating
    }

    public enum EnemyState
    {
        Move,
        Attack,
        Dodge,
        Die
    }

    public AnimationCurve FloatingMotionCurveX;
    public AnimationCurve FloatingMotionCurveY;
    public AnimationCurve FloatingMotionCurveZ;

    public TextMesh HPDebug;

    public MonsterType CMonsterType = MonsterType.Fast;
    public Transform VRCamT;
    public Transform QuadTransform;
    public float MoveSpeed;
    /// <summary>
    /// Grows by 0.1 with each hit.
    /// </summary>
    public float FreezeFactor;
    public SpriteScroller Scroller;
    private float distToPlayer;
    public int Health;
    int MaxHealth;
    delegate void UpdateState();
    UpdateState CurrentState;
    Vector3 lastHitPos;
    Vector3 targetPos = Vector3.zero;
    public MovementType CMovementType;

    public EnemyState CEnemyState;

    private void Start()
    {
        targetPos = transform.position;
        MaxHealth = Health;
        CMonsterType = MonsterType.Fast;
        CEnemyState = EnemyState.Move;
        VRCamT = FindObjectOfType<VRCamera>().transform;
        ExecuteStates();
    }

    /// <summary>
    /// Fetches the sprite pair for a state name (entries 0 and 1 go to SetSpriteSets) and restarts
    /// the cycle; only the Die set does not loop.
    /// </summary>
    private void GetStateSpriteSet(string statename, bool loop)
    {
        Scroller.SetSpriteSets(SpriteCollector.Instance.ClawmobSprites[statename][0],
                    SpriteCollector.Instance.ClawmobSprites[statename][1]);

        Scroller.BeginCycleSprites(loop);
    }

    private void ExecuteStates()
    {
        switch (CEnemyState)
        {
            case EnemyState.Move:
                // The walk target is the camera's floor position at a fixed height of 1.5, taken
                // once on entry, so the enemy heads to where the player was.
                targetPos = new Vector3(VRCamT.position.x,
                        1.5f,
                        VRCamT.position.z);
           
                GetStateSpriteSet("Move", true);
                CurrentState = MovePosition;
                break;
            case EnemyState.Attack:
                GetStateSpriteSet("Attack", true);
                CurrentState = DoNothing;
                break;
            case EnemyState.Dodge:

                var magn = Random.Range(2.0f, 6.0f);


                // Dodges away from the hit side. lastHitPos is in local space, so a hit with x
                // below 0 sends the enemy 2 to 6 units to its right, with up to 1 unit of vertical
                // drift.
                targetPos = transform.position +
                    (lastHitPos.x < 0 ? transform.right * magn :
                                        -transform.right * magn)+
                                        transform.up * Random.Range(-1.0f,1.0f);

                var time = 0.8f;

                // The curves are keyed in absolute time, from now to now+0.8 s, so MoveSideways
                // evaluates them with Time.time directly.
                FloatingMotionCurveX = AnimationCurve.EaseInOut(Time.time, transform.position.x, Time.time + time, targetPos.x);
                FloatingMotionCurveY = AnimationCurve.EaseInOut(Time.time, transform.position.y, Time.time + time, targetPos.y);
                FloatingMotionCurveZ = AnimationCurve.EaseInOut(Time.time, transform.position.z, Time.time + time, targetPos.z);

                GetStateSpriteSet("Move", true);
                CurrentState = MoveSideways;
                break;
            case EnemyState.Die:
                CurrentState = DoNothing;
                Debug.Log("Executing: Die");
                GetStateSpriteSet("Die", false);
                GetComponent<BoxCollider>().enabled = false;
                Destroy(gameObject, 1.0f);
                break;
        }
    }

    void DoNothing()
    {

    }

    public void TakeDamage(object hitv)
    {
        if (CEnemyState == EnemyState.Die)
        {
            return;
        }
        Health--;
        FreezeFactor += 0.1f;
        lastHitPos = transform.InverseTransformPoint((Vector3)hitv);

        // Death below 1, as with every other monster, so Health N takes N hits.
        if (Health < 1)
        {
            CEnemyState = EnemyState.Die;
            ExecuteStates();
        }
        else if(CEnemyState != EnemyState.Dodge)
        {
            CEnemyState = EnemyState.Dodge;
            ExecuteStates();
        }
    }


    /// <summary>
    /// Ends the dodge once within 0.5 units of the target, which the curves reach at the end of
    /// their 0.8 s.
    /// </summary>
    void MoveSideways()
    {
        transform.position = new Vector3(FloatingMotionCurveX.Evaluate(Time.time), FloatingMotionCurveY.Evaluate(Time.time), FloatingMotionCurveZ.Evaluate(Time.time));
        if (Vector3.Distance(transform.position, targetPos) < 0.5f)
        {
            TargetPositionReached();
        }
    }

	void MovePosition ()
    {
        distToPlayer = Vector3.Distance(VRCamT.position, transform.position);

        // Lerp with Time.deltaTime*0.5 covers a shrinking share of the gap, so the enemy slows as
        // it nears; Attack starts at 3 units from the camera.
        if (distToPlayer > 3)
        {
            transform.position = Vector3.Lerp(
                                transform.position,
                                targetPos, Time.deltaTime * 0.5f);
        }
        else
        {         
            CEnemyState = EnemyState.Attack;
            ExecuteStates();
        }
    }

    void TargetPositionReached()
    {
        if (CEnemyState == EnemyState.Dodge)
        {
            targetPos = new Vector3(VRCamT.position.x,
                        1.5f,
                        VRCamT.position.z);

            CEnemyState = EnemyState.Move;
            ExecuteStates();
        }
    }

    /// <summary>
    /// Draws a point up to 10 units away horizontally and 3 vertically from curPos. It redraws by
    /// recursion until the point lies 10 to 30 units from the camera and within 20 of height 0.
    /// </summary>
    Vector3 GetRandomPosition(Vector3 curPos)
    {
        Vector3 rndPosWithinSphere = new Vector3(
                    curPos.x + Random.Range(-10.0f, 10.0f),
                    curPos.y + Random.Range(-3.0f, 3.0f), 
                    curPos.z + Random.Range(-10.0f, 10.0f));

        if (Vector3.Distance(VRCamT.position, rndPosWithinSphere) > 30 ||
            Vector3.Distance(VRCamT.position, rndPosWithinSphere) < 10)
        {
            return GetRandomPosition(curPos);
        }

        if (rndPosWithinSphere.y > 20 || rndPosWithinSphere.y < -20)        
        {
            return GetRandomPosition(curPos);
        }

        return rndPosWithinSphere;
    }

    void Update()
    {
        HPDebug.text = string.Format("{0}/{1}", Health, MaxHealth);

        CurrentState();

        if (VRCamT != null)
        {
            // Zeroing x and z leaves only the height difference, so LookAt aims at the camera's x
            // and z at the enemy's own height, and the sprite turns about the vertical axis only.
            var toCamera = VRCamT.position - transform.position;
            toCamera.x = toCamera.z = 0;
            transform.LookAt(VRCamT.position - toCamera);
        }
    }
}
