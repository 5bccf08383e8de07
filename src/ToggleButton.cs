/*
 * Shows one of two buttons to mark a yes/no state. Setting IsOn or calling Toggle updates isOn,
 * then activates the on button and hides off, or the reverse.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class ToggleButton : MonoBehaviour
{
    
    [FoldoutGroup("YES/NO Properties")]
    public Button on;

    [FoldoutGroup("YES/NO Properties")]
    public Button off;

    /// <summary>
    /// Starts false, but the buttons reflect it only after IsOn, Toggle or UpdateButtons runs.
    /// </summary>
    private bool isOn;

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

    public void Toggle()
    {
        isOn = !isOn;

        UpdateButtons();
    }

    public void UpdateButtons()
    {
        on.gameObject.SetActive(isOn);
        off.gameObject.SetActive(!isOn);
    }
}
