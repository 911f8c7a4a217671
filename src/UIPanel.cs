using UnityEngine;
using DG.Tweening;

/// <summary>
/// A panel of the UI; it pops in when shown.
/// </summary>
public class UIPanel : MonoBehaviour
{
    public float animationLength = 0.3f;

    public void Show()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, animationLength);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
