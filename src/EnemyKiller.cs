/*
 * Kill-zone trigger that does nothing until a Player-tagged collider enters. From then on it stays
 * armed and sends Kill to each Enemy-tagged collider that enters, going through the collider's
 * attached Rigidbody when there is one.
 */
using UnityEngine;

public class EnemyKiller : MonoBehaviour {
	
	public bool enableDebug = false;

	bool actived;

	void OnTriggerEnter (Collider other)
	{
		if(!actived && other.CompareTag("Player")){
			actived = true;
		}

		if (!actived) {
			return;
		}

		if (!other.CompareTag ("Enemy")) {
			return;
		}

		if (enableDebug) {
			Debug.Log ("KillZone collide with " + other.name, other.gameObject);
		}

		if (other.attachedRigidbody != null) {
			other.attachedRigidbody.SendMessage ("Kill", SendMessageOptions.DontRequireReceiver);
		} else {
			other.SendMessage ("Kill", SendMessageOptions.DontRequireReceiver);
		}
	}
}
