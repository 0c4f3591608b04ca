/*
 * Registers and drives camera effects. Awake indexes effect objects and screen particle systems by
 * GameObject name and makes itself each effect's owner. StartEffect configures an effect, starts
 * its timer and activates it; the effect deactivates itself when done, which CheckEffectEnd
 * reports. The pivot's local pose recorded in Start is what StartResumeCamera blends back to over
 * resumeTime and what ResumeCameraImmediately restores at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ShopSystem;

//相机的统一管理

public class CameraEffectManager : MonoBehaviour 
{

	//相机特效
	public const string FocusTargetEffect = "FocusTargetEffect";
	public const string ShakeEffect = "ShakeCameraEffect";
	public const string RotateEffect = "RotateCameraEffect";
	public const string MoveToTargetEffect = "MoveToTargetEffect";
	public const string FovEffect = "FovEffect";
	public const string RotateAround = "RotateAround";
	public const string SpeedLine = "Speedline";

	[Serializable]
    public class CameraEffectArgs
    {
        public bool disabled;
    }
		
	public bool checkPause;
	public float resumeTime;
    public float originalFov;
	
	public Transform cameraPivot;

    public GameObject[] effectItems;

    public ParticleSystem[] screenEffects;

    
    public Animator skillCamera;
    public Camera mainCamera;
	
	/// <summary>
	/// Read by BaseCameraEffect: true advances effect timers with Time.deltaTime, false with
	/// Time.unscaledDeltaTime.
	/// </summary>
	internal bool useScaledTime;

    private Dictionary<string,GameObject> effectDic;
    private Dictionary<string, ParticleSystem> screenEffectDictionary;

	private float timer;
	private bool isResumingCamera;
	private Vector3 origianalPosition;
	private Quaternion originalRotation;
	private Quaternion resumeStartRotation;
	private Vector3 resumeStartPosition;
    private static CameraEffectManager instance;

    public static CameraEffectManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(CameraEffectManager)) as CameraEffectManager;
        }
        return instance;
    }

    void Awake()
    {
        instance = this;
		this.effectDic = new Dictionary<string, GameObject>();
        this.screenEffectDictionary = new Dictionary<string, ParticleSystem>();
        // Each effect item needs a BaseCameraEffect component, and names must be unique, since
        // Dictionary.Add throws on a repeated name; the same holds for the screen effects below.
        foreach (var item in this.effectItems)
        {            
			item.GetComponent<BaseCameraEffect>().owner = this;
            effectDic.Add(item.name,item);
        }
        foreach (var item in this.screenEffects)
        {
            this.screenEffectDictionary.Add(item.name, item);
        }
    }

	void Start () {
		origianalPosition = cameraPivot.localPosition;
		originalRotation = cameraPivot.localRotation;
	}

	void LateUpdate()
	{
		ResumeCamera();
	}
	
	void OnDisable()
	{
		instance = null;
	}

	private void ResumeCamera()
	{
		if(!isResumingCamera)
			return;
		timer += Time.deltaTime;
		// With resumeTime 0.5 and timer 0.25 the pivot is halfway back. Slerp clamps t at 1, so
		// the overshoot on the last frame lands on the original pose.
		float t = timer/resumeTime;
		this.cameraPivot.localPosition = Vector3.Slerp(resumeStartPosition,origianalPosition,t);
		this.cameraPivot.localRotation = Quaternion.Slerp(resumeStartRotation,originalRotation,t);
		// The field of view is restored only when the blend finishes. CancelResumeCamera stops the
		// blend midway and leaves the pivot where it is.
		if(timer > resumeTime)
		{
            
			this.mainCamera.fieldOfView = this.originalFov;
			timer = 0;
			isResumingCamera = false;
		}
	}

	public void ReApplyEffectArgs(string name , CameraEffectManager.CameraEffectArgs args)
	{
		BaseCameraEffect controller = null;
		if (effectDic.ContainsKey(name))
		{
			controller = effectDic[name].GetComponent<BaseCameraEffect>();
			controller.ApplyCameraEffectArgs(args);
		}
	}

	public void StartEffect(string name,CameraEffectManager.CameraEffectArgs args = null)
	{
		if(args != null && args.disabled)
			return;
		BaseCameraEffect controller = null;
		if (effectDic.ContainsKey(name))
		{
			controller = effectDic[name].GetComponent<BaseCameraEffect>();
			// Order matters: cameraPivot and the arguments must be in place before OnBeginEffect,
			// because each effect's EffectOnEnable reads them to capture its start pose and
			// targets. Starting an effect that is already running resets its timer.
			controller.cameraPivot = cameraPivot;
			controller.ApplyCameraEffectArgs(args);
			controller.OnBeginEffect();
			effectDic[name].SetActive(true);
		}
	}

	public bool CheckEffectEnd(string name)
	{
		if(effectDic.ContainsKey(name))
		{
			// An effect counts as ended once it has deactivated itself or been stopped. Unknown
			// names also count as ended.
			return !effectDic[name].activeInHierarchy;
		}
		return true;
	}

	public void StopEffect(string name)
	{
		if(effectDic.ContainsKey(name))
		{
			// Deactivating fires the effect's OnDisable, so its EffectOnDisable cleanup or
			// auto-resume still runs.
			effectDic[name].SetActive(false);
		}
	}

    public void StopAllEffect()
    {
        foreach (var item in effectDic)
        {
            item.Value.SetActive(false);
        }
    }

    public void ResumeCameraImmediately()
    {
        // Also clears the yaw that CameraRotateAroundEffect puts on the pivot's parent.
        this.cameraPivot.parent.transform.localRotation = Quaternion.identity;

        this.cameraPivot.localPosition = this.origianalPosition;
        this.cameraPivot.localRotation = this.originalRotation;
        this.mainCamera.fieldOfView = this.originalFov;
        this.mainCamera.transform.localRotation = Quaternion.identity;
        this.mainCamera.transform.localPosition = Vector3.zero;
        foreach (var item in effectDic)
        {
            item.Value.SetActive(false);
        }
    }

    public void ForceApplyRotation(Vector3 eulerAngle)
    {
        var quaternion = Quaternion.Euler(eulerAngle);
        this.cameraPivot.localRotation = quaternion;
    }

	public void CancelResumeCamera()
	{
		isResumingCamera = false;
		this.timer = 0;
	}

	public void StartResumeCamera()
	{
		isResumingCamera = true;
		this.timer = 0;
		resumeStartPosition = cameraPivot.localPosition;
		resumeStartRotation = cameraPivot.localRotation;
	}

    public ParticleSystem GetSpeedLine()
    {
        return screenEffectDictionary.ContainsKey(SpeedLine) ? screenEffectDictionary[SpeedLine] : null;
    }

    public void StartScreenEffect(string name, bool enable)
    {
        if (string.IsNullOrEmpty(name))
            return;
        if (!this.screenEffectDictionary.ContainsKey(name))
            return;
        var particle = this.screenEffectDictionary[name];
        particle.gameObject.SetActive(enable);
        if (enable)
            particle.Play();
        else
            particle.Stop();
    }

    public void StartSkillCamera(bool flag)
    {
        // While the skill camera Animator plays, the trail camera on
        // GameElementSplineMove.Instance is disabled. Turning the skill camera off snaps the pivot
        // back through ResumeCameraImmediately and re-enables the trail camera.
        skillCamera.enabled = flag;
        if(flag)
            skillCamera.Play("SkillCamera", 0, 0);
        else
            ResumeCameraImmediately();
        GameElementSplineMove.Instance.trailCamera.enabled = !flag;
    }
}
