using UnityEngine;

/// <summary>
/// The menu's news notes.
/// </summary>
public class WebNoteController : MonoBehaviour
{
}
