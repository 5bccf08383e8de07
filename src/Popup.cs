/*
 * Opens by scaling up from zero and closes by scaling to zero, then destroying itself.
 */
using DG.Tweening;
using UnityEngine;

public class Popup : MonoBehaviour
{
    public void Open()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.2f);
    }

    public void Close()
    {
        transform.DOScale(0f, 0.2f).OnComplete(() => Destroy(gameObject));
    }
}
