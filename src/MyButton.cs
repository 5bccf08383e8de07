/*
 * Base for button scripts: Start hooks OnButtonClick to a sibling Button, and a click plays the
 * default sound. Subclasses that override Start must call it to keep the listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyButton : MonoBehaviour
{
    protected Button button;

    protected virtual void Start() {

        button = GetComponent<Button>();

        if (button != null)
            button.onClick.AddListener(OnButtonClick);
    }

    public virtual void OnButtonClick() {

        Sound.instance.PlayButton(Sound.Button.Default);

    }
}
