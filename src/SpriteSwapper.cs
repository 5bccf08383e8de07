/*
 * Alternates the Image's sprite on each SwapSprite call. m_swapped starts true, so the first call
 * shows disabledSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapper : MonoBehaviour
{
    public Sprite enabledSprite;
    public Sprite disabledSprite;
    private bool m_swapped = true;
    private Image m_image;

    public void Awake()
    {
        // Requires an Image on the same GameObject.
        m_image = GetComponent<Image>();
    }

    public void SwapSprite()
    {
        if (m_swapped)
        {
            m_swapped = false;
            m_image.sprite = disabledSprite;
        }
        else
        {
            m_swapped = true;
            m_image.sprite = enabledSprite;
        }

    }
}
