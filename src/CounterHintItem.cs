/*
 * Sets the button sprite to background[(int)state], so the array needs one sprite for each
 * HintState value.
 */
using UnityEngine;
using UnityEngine.UI;

public class CounterHintItem : MonoBehaviour
{
    public Sprite[] background;
    public Image button;
    public Transform rotationItem;

    public void SetState(CounterHintController.HintState state)
    {
        int index = (int)state;
        var sprite = background[index];
        button.sprite = sprite;
    }
}
