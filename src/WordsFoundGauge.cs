/*
 * Shakes the gauge's scale briefly; calls made while a shake is running are ignored, so shakes
 * never overlap.
 */
using DG.Tweening;
using UnityEngine;

public class WordsFoundGauge : MonoBehaviour
{
    public static WordsFoundGauge instance;

    bool shaking;

    void Awake()
    {
        instance = this;
    }

    public void PlayExistingWordAnimation()
    {
        if (shaking) return;
        shaking = true;
        transform.DOShakeScale(0.3f, 0.2f).OnComplete(() => shaking = false);
    }
}
