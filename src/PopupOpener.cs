/*
 * Spawns popup prefabs under a UI canvas. Start finds the GameObject named "Canvas". Each opener
 * instantiates the prefab, activates it, sets its scale to zero, parents it to the canvas and
 * calls Popup.Open.
 */
using UnityEngine;

public class PopupOpener : MonoBehaviour
{
    public GameObject popupPrefab;
    protected Canvas m_canvas;

    protected void Start()
    {
        // Opening an instance popup before Start has run leaves m_canvas unset.
        m_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    public virtual void OpenPopup()
    {
        GameObject go = Instantiate(popupPrefab);
        go.SetActive(true);
        
        go.transform.localScale = Vector3.zero;
        // false keeps the prefab's local values relative to the canvas instead of preserving its
        // world placement.
        go.transform.SetParent(m_canvas.transform, false);

        Popup popup = go.GetComponent<Popup>();
        popup.Open();
    }

    public virtual GameObject OpenAndGetPopup()
    {
        GameObject go = Instantiate(popupPrefab);
        go.SetActive(true);
        
        go.transform.localScale = Vector3.zero;
        go.transform.SetParent(m_canvas.transform, false);

        Popup popup = go.GetComponent<Popup>();
        popup.Open();

        return go;
    }

    /// <summary>
    /// Takes the canvas as a parameter, so it works without any PopupOpener having run Start.
    /// </summary>
    public static GameObject OpenPopup(GameObject canvas, GameObject popupPrefab)
    {
        GameObject go = Instantiate(popupPrefab);
        go.SetActive(true);

        go.transform.localScale = Vector3.zero;
        go.transform.SetParent(canvas.transform, false);

        Popup popup = go.GetComponent<Popup>();
        popup.Open();

        return go;
    }
}
