/*
 * Turns an Escape key press into a click on a button, with the click sound first, but only while
 * no menu is open and the GUI handler is off.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using QuateVia.sound;

public class ClickOnEsc : MonoBehaviour
{
    public Button button;

    private void Awake()
    {
        if (button == null)
        {
            // Falls back to a Button on this same object when none was assigned.
            button = GetComponent<Button>();
        }
    }

    void Update()
    {
        if (GInput.GetKeyDown(KeyCode.Escape))
        {
            if (MenuManager.Instance.InMenus() == false &&
                QuateVia.ui.GUIHandler.IsEnabled == false)
            {
                Debug.Log("ClickOnEsc");
                SoundEngine.Instance.PlayClickEffect();
                button.onClick.Invoke();
            }
        }
    }
}
