using UnityEngine;

/// <summary>
/// The camera rig, the player's head: monsters find it to aim at the player, and its rotation
/// follows the headset's pose, given as yaw and pitch in degrees (pitch up is positive).
/// </summary>
public class VRCamera : MonoBehaviour
{
    public float Yaw;
    public float Pitch;

    void Update()
    {
        transform.localRotation = Quaternion.Euler(-Pitch, Yaw, 0);
    }
}
