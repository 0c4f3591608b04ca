/*
 * Plays the Animator's "StartAnimation" trigger when a collider passing Tag.CheckTag against
 * tagetTags enters, then disables the sensor. ActiveInstance, on reuse, rewinds to the "Null"
 * state and re-enables the sensor.
 */
using UnityEngine;

public class AnimationPlayTrigger : MonoBehaviour,IRecyclableInstance {
    public Animator animator;
    public Collider sensor;
    [Tag]
    public string[] tagetTags;

    void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other,this.tagetTags))
            return;

        animator.SetTrigger("StartAnimation");
        sensor.enabled = false;
    }

    public void ActiveInstance()
    {
        animator.Play("Null",0);
        sensor.enabled = true;
    }

    public void DeActiveInstance()
    {
    }

    public GameObject GameObject
    {
        get
        {
            return this.gameObject;
        }
    }
}
