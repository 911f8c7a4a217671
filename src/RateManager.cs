using UnityEngine;

/// <summary>
/// The menu's rate-the-game prompt.
/// </summary>
public class RateManager : MonoBehaviour
{
}
