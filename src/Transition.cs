/*
 * Fades a full-screen overlay of the given colour in over half the duration, loads the scene, then
 * fades the overlay out over the other half and destroys it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Transition
{
    public static void LoadLevel(string scene, float duration, Color color)
    {
        var go = new GameObject("Transition");
        // The overlay survives the scene load, so the fade-out can finish in the new scene.
        Object.DontDestroyOnLoad(go);
        var canvas = go.AddComponent<Canvas>();
        canvas.sortingOrder = 100;
        var image = go.AddComponent<Image>();
        image.color = new Color(color.r, color.g, color.b, 0f);
        image.DOFade(1f, duration / 2f).OnComplete(() =>
        {
            SceneManager.LoadScene(scene);
            image.DOFade(0f, duration / 2f).OnComplete(() => Object.Destroy(go));
        });
    }
}
