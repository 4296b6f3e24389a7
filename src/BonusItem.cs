using UnityEngine;

/// <summary>
/// A bonus that a monster drops. The beam pulls it: DistFactor grows while it is held, the item
/// moves from where it dropped toward the player in proportion, and at 1, at arm's length in
/// front of the head where the gaze still hits it, the player takes it.
/// </summary>
public class BonusItem : MonoBehaviour
{
    public enum BonusType
    {
        HealthBonus,
        AttackBonus,
        Explosion,
        ScoreX2Bonus
    }

    public BonusType CBonusType;
    public float DistFactor;
    private const float ArmLength = 0.6f;
    private Vector3 dropPosition;
    private Transform VRCamT;

    void Awake()
    {
        CBonusType = (BonusType)Random.Range(0, 4);
    }

    void Start()
    {
        dropPosition = transform.position;
        VRCamT = FindObjectOfType<VRCamera>().transform;
    }

    void Update()
    {
        Vector3 armsLength = VRCamT.position + (dropPosition - VRCamT.position).normalized * ArmLength;
        transform.position = Vector3.Lerp(dropPosition, armsLength, DistFactor);
        if (DistFactor >= 1)
        {
            GameController.Instance.ConsumeBonus(this);
        }
    }
}
