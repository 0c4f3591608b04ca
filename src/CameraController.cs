/*
 * Makes the camera follow PlayerController.Instance in every LateUpdate. The target is the player
 * position plus offset; each axis moves a fraction of the way there from the camera's current
 * position, x is clamped to horizontalBlock, and rotation is copied from the player. Following
 * halts while the player is dead or after StopCameraFollow(true). A static instance is set in
 * Awake, cleared in OnDisable and otherwise found by a scene search.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
	public Vector3 offset;
    public Vector3 heightSpringiness = Vector3.one;
	public Quaternion rotationOffset;
	public float horizontalOffset = 1.0f;
	
	public Transform cameraInstance;
    public Vector2 horizontalBlock;

    private static CameraController instance;
	private Quaternion roation;
	private Quaternion cameraOriginalRotation;
	private Transform cachedTransform;

	private float cameraMotionX;
	private float cameraMotionY;
	private float cameraMotionZ;

	private bool horizontalMotion;
	private bool disableForwardSmooth;
	private bool isStop;

	public static CameraController Instacne
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(CameraController)) as CameraController;
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start () 
	{

		cachedTransform = transform;
		roation = cachedTransform.rotation;
	}

	void OnDisable()
	{
		instance = null;
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		var player = PlayerController.Instance;
		if (player.IsDead || this.isStop)
		{
			return;
		}
		// The smoothing calls below overwrite x, y and z of this position. When forward smoothing
		// is disabled, z is left as player z plus offset.z with no smoothing.
		Vector3 position = player.transform.position + offset;

		ApllyHorizontalSmooth(ref position);
		ApplyVerticalSmooth(ref position);

		if(!this.disableForwardSmooth)
		{
			ApplyForwardSmooth(ref position);
		}
		
		cachedTransform.position = position;
		cachedTransform.rotation = player.transform.rotation;
	}

	public void DiableForwardSmooth(bool flag)
	{
		this.disableForwardSmooth = flag;
	}

	public void StopCameraFollow(bool stop)
	{
		this.isStop = stop;
	}

	public void ApllyHorizontalSmooth(ref Vector3 position)
	{
		var target = PlayerController.Instance;
		float current = cachedTransform.position.x;
		
		// The Lerp factor is springiness times frame time. With heightSpringiness.x 5 at 0.02 s
		// per frame the camera covers 10% of the gap each frame, so from x 0 toward 10 it moves to
		// 1.
		this.cameraMotionX = Mathf.Lerp(current,target.transform.position.x + this.offset.x ,this.heightSpringiness.x * Time.deltaTime);

        // horizontalBlock.x is the lower bound and horizontalBlock.y the upper bound;
        // cameraMotionX keeps the unclamped value.
        position.x = Mathf.Clamp(this.cameraMotionX, horizontalBlock.x, horizontalBlock.y);
	}
	
	public void ApplyVerticalSmooth(ref Vector3 position)
	{
		var target = PlayerController.Instance;
		float current = cachedTransform.position.y;
		
		this.cameraMotionY = Mathf.Lerp(current,target.transform.position.y + this.offset.y,this.heightSpringiness.y * Time.deltaTime);
		position.y = this.cameraMotionY;
	}
	
	public void ApplyForwardSmooth(ref Vector3 position)
	{
		var target = PlayerController.Instance;
		float current = cachedTransform.position.z;
		
		this.cameraMotionZ = Mathf.Lerp(current,target.transform.position.z + this.offset.z,this.heightSpringiness.z * Time.deltaTime);
		
		position.z = this.cameraMotionZ;
	}

	public void RotateTorwardsPlayer(float angle)
	{
	}

	public void FollowTarget(Transform trasform)
	{
		cachedTransform.position = this.transform.position;
	}

	public void ResumeFollowImmediately()
	{
		var target = PlayerController.Instance;
		// Snaps straight to player plus offset, with no smoothing and no horizontalBlock clamp.
		var absolutePosition = target.transform.position + this.offset;
		cachedTransform.position = absolutePosition;
	}
}
