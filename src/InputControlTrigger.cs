/*
 * When a collider with one of tagetTags enters, sets global input on or off to match flag and
 * clears the player's input. It can also snap the player to the lane center.
 */
using UnityEngine;

public class InputControlTrigger : MonoBehaviour
{
    public bool flag;
    public bool autoSnapPlayer;

    [TagAttribute]
    public string[] tagetTags;
    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, tagetTags))
        {
            return;
        }
        GameInput.Instance.EnableInput = flag;

        PlayerController.Instance.ClearInput();
        if (autoSnapPlayer)
        {
            PlayerController.Instance.AutoSnapToCenter();
        }

        // When input is turned back on, any active character skill and the current item effect are
        // cancelled.
        if (flag)
        {
            var characterSkill = PlayerController.Instance.skillManager.CharacterSkill;
            if (characterSkill)
                characterSkill.CancelSkill();
            ItemEffectManager.Instance.CancelEffect();
        }
    }
}
