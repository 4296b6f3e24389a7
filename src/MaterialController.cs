using UnityEngine;

/// <summary>
/// The material sampler that a monster's BSampler names in the inspector; the scripts call none of
/// its members.
/// </summary>
public class MaterialController : MonoBehaviour
{
}
