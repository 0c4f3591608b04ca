using UnityEngine;

public class Rotator : MonoBehaviour {

	public Vector3 rotateSpeed;

	// Update is called once per frame
	void Update () {

        // rotateSpeed is in degrees per second per axis, applied in local space.
        transform.localRotation *= Quaternion.Euler(rotateSpeed * Time.deltaTime);
    }
}
