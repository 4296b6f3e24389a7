/*
 * Points the HUD arrow at the nearest monster. EnemySpawner calls UpdateCompassTargets after each
 * spawn to copy the monsters not dying. Each frame, Update picks the closest remaining target and
 * turns the arrow in the camera's frame, hiding it when none remain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD compass: its arrow points toward the nearest monster, relative to where the player
/// looks (up is straight ahead, right is to the right).
/// </summary>
public class CompassController : MonoBehaviour
{
    public static CompassController Instance;
    public Transform Arrow;
    public List<Transform> Targets = new List<Transform>();
    private Transform VRCamT;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        VRCamT = FindObjectOfType<VRCamera>().transform;
    }

    public void UpdateCompassTargets()
    {
        Targets.Clear();
        foreach (Monster monster in EnemySpawner.Instance.Enemies)
        {
            if (monster.CMonsterState != Monster.MonsterState.Die)
            {
                Targets.Add(monster.transform);
            }
        }
    }

    void Update()
    {
        Transform nearest = null;
        foreach (Transform target in Targets)
        {
            // Unity's null check is also true for destroyed objects, so monsters removed since the
            // last refresh are skipped.
            if (target != null && (nearest == null || Vector3.Distance(target.position, VRCamT.position) < Vector3.Distance(nearest.position, VRCamT.position)))
            {
                nearest = target;
            }
        }
        Arrow.gameObject.SetActive(nearest != null);
        if (nearest != null)
        {
            Vector3 local = VRCamT.InverseTransformDirection(nearest.position - VRCamT.position);
            // The angle is measured in the camera's own frame, with 0 straight ahead. A monster to
            // the right gives 90, and negating it turns the arrow clockwise from up toward the
            // right.
            Arrow.localRotation = Quaternion.Euler(0, 0, -Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg);
        }
    }
}
