/*
 * At Start, sets the camera's depthTextureMode to Depth only when it is None, so any existing mode
 * is kept.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour {

	void Start () {
        Set();
    }

    private void Set()
    {
        if (this.GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
        {
            this.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
        }
    }
}
