using UnityEngine;
using DG.Tweening;

/// <summary>
/// Brings the menu's items in when the menu opens.
/// </summary>
public class StartMenuAnimation : MonoBehaviour
{
    public Transform[] items;
    public float animationLength = 0.5f;

    public void Animate()
    {
        foreach (Transform item in items)
        {
            item.localScale = Vector3.zero;
            item.DOScale(1f, animationLength).SetEase(Ease.OutBack);
        }
    }
}
