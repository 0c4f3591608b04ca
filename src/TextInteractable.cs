/*
 * Mirrors a Selectable's interactable flag into this Text's color, switching between the normal
 * and the disabled color.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextInteractable : MonoBehaviour
{

    public Color NoramlColor;
    public Color DisableColor;

    public Selectable targetButton;

    private Text targetText;

    private TextColorState currentState;

    private enum TextColorState
    {
        Normal,
        Disable
    }

    void Start()
    {
        targetText = GetComponent<Text>();

    }


    void Update()
    {
        // currentState starts as Normal, so a button that begins interactable leaves the Text's
        // own color untouched until its first change. The two early returns skip color writes when
        // nothing has changed.
        if (targetButton.interactable && currentState == TextColorState.Normal)
        {
            return;
        }

        if (targetButton.interactable == false && currentState == TextColorState.Disable)
        {
            return;
        }

        if (targetButton.interactable)
        {
            targetText.color = NoramlColor;
            currentState = TextColorState.Normal;
        }
        else
        {
            targetText.color = DisableColor;
            currentState = TextColorState.Disable;
        }
    }
}
