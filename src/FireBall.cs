using UnityEngine;

/// <summary>
/// Marks the fire ball, so a Fireball pickup gives no second one while it is in play.
/// </summary>
public class FireBall : MonoBehaviour
{
}
