/*
 * Drives a portal transition from trigger contacts. When the player enters, it is teleported to
 * portalB, swapped in as the controller's portalB, and the cameras switch to inertial follow. When
 * the main camera enters later, the portal ends and portalB is restored. Any next portal then
 * starts with the player as its portalA, and the intro end and the rotate effect fire when
 * configured.
 */
using UnityEngine;

public class PortalTrigger : MonoBehaviour
{
	public PortalController portalController;

	[Header("For continuous portal")]
	public PortalController nextPortalController;

	public bool lastIntroPortal;

	public CameraRotateEffect.RotateCameraArgs args;
    
    Transform portalB;
	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
        {
            PlayerController.Instance.transform.position = portalController.portalB.position;
            RunnerCamera.Instance.EnableInertialFollow(PlayerController.Instance.MoveSpeed);

            // The original portalB is stashed here so the camera branch can put it back.
            portalB = portalController.portalB;
            portalController.portalB = PlayerController.Instance.transform;
            portalController.inertialFollow = true;
            if (lastIntroPortal)
            {
                PlayerController.Instance.shadow.SetActive(true);
            }
		}
		else if (other.CompareTag("MainCamera"))
        {
            var cameraPos = portalController.cameraB.transform.position;
            // The camera's new offset is cameraB's world position minus the pivot's local
            // position.
            var viewPoint = RunnerCamera.Instance.pivotNode.localPosition;
            RunnerCamera.Instance.DisableInertialFollow(cameraPos - viewPoint);
            
			this.portalController.EndPortal();

            portalController.portalB = portalB;
            portalController.inertialFollow = false;

			if (nextPortalController)
			{
				nextPortalController.portalA = PlayerController.Instance.transform;
				nextPortalController.BeginPortal();
			}
			if (lastIntroPortal)
			{
				SequenceSimulator.Instance.EndIntroSequence();
			}
			if (!args.disabled)
			{
                CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", args);
            }
        }
    }
}
