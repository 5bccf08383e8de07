/*
 * A MyButton with an on/off state: each click runs the base handling, then flips IsOn, whose
 * setter repaints the Image.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class TButton : MyButton
{
    /// <summary>
    /// Setting this field directly skips UpdateButtons; the sprite changes only through IsOn or
    /// UpdateButtons.
    /// </summary>
    [FoldoutGroup("YES/NO Properties")]
    public bool isOn;

    [FoldoutGroup("YES/NO Properties")]
    public Sprite on;

    [FoldoutGroup("YES/NO Properties")]
    public Sprite off;

    public bool IsOn
    {
        get
        {
            return isOn;
        }
        set
        {
            isOn = value;
            UpdateButtons();
        }
    }

    public override void OnButtonClick()
    {
        base.OnButtonClick();
        this.IsOn = !this.IsOn;
    }

    public void UpdateButtons()
    {
        GetComponent<Image>().sprite = isOn ? on : off;
    }
}
