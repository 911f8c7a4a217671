using UnityEngine;

/// <summary>
/// The level select's paged scroll view.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
}
