using UnityEngine;

/// <summary>
/// The menu's alert box.
/// </summary>
public class Alert : MonoBehaviour
{
}
