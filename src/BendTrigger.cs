/*
 * Sets the render controller's bend direction whenever anything enters this trigger.
 */
using UnityEngine;

public class BendTrigger : MonoBehaviour
{

  public RenderController.BendDirection bendDirection;

  void OnTriggerEnter()
  {
    RenderController.Instance.SetBendDirection(bendDirection);
  }
}
