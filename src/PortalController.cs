/*
 * Fakes a portal by stacking three cameras: cameraB draws the scene as seen from portalB, cameraA
 * draws the portalBMask layers over it, and the main camera draws last with only depth cleared
 * plus the portalAMask layers. BeginPortal saves and changes the main camera's settings.
 * LateUpdate keeps cameraB following the main camera while running, and EndPortal restores the
 * saved settings.
 */
using UnityEngine;

public class PortalController : MonoBehaviour
{
	public Camera mainCamera;

	public LayerMask portalAMask;

	public LayerMask portalBMask;

	public Camera cameraA;

	public Camera cameraB;

	public Transform portalA;

	public Transform portalB;

	public bool enableDebugWindow;
	/// <summary>
	/// Set from outside. When true, cameraB keeps the last stored offset from portalB instead of
	/// recomputing it from portalA.
	/// </summary>
	internal bool inertialFollow;

	public int windowID;

	private CameraClearFlags mainClearFlags;

	private int mainCullingMask;

	private bool isRunning;

	public Rect windowRect = new Rect(10f, 10f, 500f, 500f);

    Vector3 offset;
	private void Awake()
	{
		// Both portal cameras stay off until BeginPortal turns them on.
		cameraA.enabled = false;
		cameraB.enabled = false;
	}

	private void LateUpdate()
	{
		if (!isRunning)
		{
			return;
		}
		this.UpdateCamera();
	}

	private void DebugWindow(int id)
	{
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Label("State", new GUILayoutOption[0]);
		GUILayout.Label(string.Format("running: {0}", this.isRunning), new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Label("Commands", new GUILayoutOption[0]);
		if (GUILayout.Button("Begin", new GUILayoutOption[0]))
		{
			this.BeginPortal();
		}
		if (GUILayout.Button("End", new GUILayoutOption[0]))
		{
			this.EndPortal();
		}
		GUILayout.EndHorizontal();
		GUI.DragWindow();
	}

	private void UpdateCamera()
	{
		if (inertialFollow)
		{
            cameraB.transform.position = portalB.position + offset;
            cameraB.transform.rotation = mainCamera.transform.rotation;
            cameraB.fieldOfView = mainCamera.fieldOfView;
        }
        else
        {
            // Example: the main camera at (0,2,-5) and portalA at the origin give (0,2,-5), so
            // with portalB at (100,0,0) cameraB sits at (100,2,-5). The difference is kept for
            // inertial follow.
            var portaladiff = mainCamera.transform.position - portalA.position;
            cameraB.transform.position = portalB.position + portaladiff;
            cameraB.transform.rotation = mainCamera.transform.rotation;
            cameraB.fieldOfView = mainCamera.fieldOfView;
            offset = portaladiff;
        }
	}

	public void BeginPortal()
	{
		if (this.isRunning)
		{
			// Restoring first means the settings saved below are the main camera's own, not the
			// ones this method changed.
			this.EndPortal();
		}
		this.mainClearFlags = this.mainCamera.clearFlags;
		this.mainCullingMask = this.mainCamera.cullingMask;
		cameraA.enabled = true;
		cameraB.enabled = true;
		cameraA.CopyFrom(this.mainCamera);
		cameraB.CopyFrom(this.mainCamera);
		cameraB.clearFlags = this.mainCamera.clearFlags;
		cameraB.cullingMask = this.mainCamera.cullingMask;

        // Lower depth renders earlier, so cameraB draws first, cameraA second and the main camera
        // last.
        cameraB.depth = mainCamera.depth - 2;
        cameraA.clearFlags = CameraClearFlags.Depth;
		cameraA.cullingMask = (int)this.portalBMask;

        cameraA.depth = mainCamera.depth - 1;
        this.mainCamera.clearFlags = CameraClearFlags.Depth;
		this.mainCamera.cullingMask |= (int)this.portalAMask;

		this.isRunning = true;
	}

	public void EndPortal()
	{
		// The guard stops settings from being restored when none were saved.
		if (!this.isRunning)
		{
			return;
		}
		this.mainCamera.clearFlags = this.mainClearFlags;
		this.mainCamera.cullingMask = this.mainCullingMask;
		cameraA.enabled = false;
		cameraB.enabled = false;
		this.isRunning = false; 
	}
}
