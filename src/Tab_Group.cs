/*
 * Tab bar: clicking button i shows view i, hides the other views, and disables button i until
 * another tab is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tab_Group : MonoBehaviour
{
    public Button[] buttons;
    public GameObject[] views;

    private void Start()
    {
        for (byte i = 0; i < buttons.Length; i++)
        {
            // Copies the loop index so each listener keeps its own value rather than the loop
            // variable's final one.
            byte index = i;
            buttons[index].onClick.AddListener(() => ButtonClicked(index));
        }
    }

    void ButtonClicked(byte index)
    {
        for (byte i = 0; i < views.Length; i++)
        {
            views[i].SetActive(i == index);
            buttons[i].interactable = !(i == index);
        }
    }
}
