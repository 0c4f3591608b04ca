/*
 * Holds the scene's HUD references in one component: the UI camera, particle effects, score and
 * coin labels, target transforms, and groups of objects that are switched on and off by game
 * phase. Other code reaches it through the static Instance, which Awake registers and OnDisable
 * clears. After that, the getter falls back to a scene search. The Set*Targets methods pass their
 * flag straight to SetActive on every object in one array. The Play* methods position and trigger
 * effects through ParticleSystemPlayHelper. The ContextMenu methods are run from the Inspector and
 * rewrite components across every child, including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameGUIInstance : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDisable, so a disabled HUD is not returned from this cache.
	/// </summary>
	private static GameGUIInstance instance;
	
	public Camera uiCamera;

	
	public ParticleSystem skillFx;
	public ParticleSystem effectFx;
	public ParticleSystem skillCoolDown;
	public ParticleSystem fpsTargetDown;
	public ParticleSystem screenFx;
	
	public Text scoreText;
	public Text coinText;
	
	
	public Transform scoreTarget;
	public Transform goldTarget;

	public Transform hpTarget;
	public Transform energyTarget;
	public Transform treasureTarget;
	public Transform taskTarget;
	public Transform counterZone;
	
	
	
	public Transform effectRoot;
	public RectTransform singleTapHint;
	
	public Transform fpsTarget;

	
	public RandomButtonController randomButtonController;
	
	public GameObject skillButton;
	
	public Animator screenEffect;
	public GameObject[] startIntroEnabeTargets;
	public GameObject[] bossBattleDisableTargets;
	public GameObject[] enemyCounterDisableTargets;
	
	public GameObject[] fpsDisableTargets;
	
	public GameObject pauseButton;

	public Text referenceText;

	public Font font;

	/// <summary>
	/// Returns the registered instance, or searches the scene when none is registered, for example
	/// when accessed before Awake or after OnDisable.
	/// </summary>
	public static GameGUIInstance Instance
	{
		get
		{
			if(!instance)
			{
				instance = GameObject.FindObjectOfType<GameGUIInstance>();
			}
			return instance;
		}
	}
	void Awake()
	{
		instance = this;
	}
	void OnDisable()
	{
		instance = null;
	}
	public void SetEnableBattleTargets(bool enable)
	{
		// The flag is applied unchanged, so passing false turns these objects off and true turns
		// them back on, whatever the array's name suggests.
		foreach(var target in bossBattleDisableTargets)
		{
			target.SetActive(enable);
		}
	}
	public void SetEnableFpsModeTargets(bool enable)
	{
		foreach(var target in fpsDisableTargets)
		{
			target.SetActive(enable);
		}
	}
	public void SetEnableIntroTargets(bool enable)
	{
		foreach(var target in startIntroEnabeTargets)
		{
			target.SetActive(enable);
		}
	}
	public void SetEnableEnemyCounterTargets(bool enable)
	{
		foreach(var target in enemyCounterDisableTargets)
		{
			target.SetActive(enable);
		}
	}
	public void PlayCharacterSkillFx(bool enable)
	{
		ParticleSystemPlayHelper.PlayFx(skillFx,enable);
	}
	
	public void OnCollectEnergyDone()
	{
		ParticleSystemPlayHelper.PlayFx(skillCoolDown,true);
	}
	
	public void PlayPetSkillEffectFx()
	{
		ParticleSystemPlayHelper.PlayFx(effectFx,true);
	}
	
	public void PlayScreenFx(Vector3 screenPosition)
	{
		// The screen point's z must be zeroed before conversion, because ScreenToWorldPoint reads
		// z as depth from the camera.
		screenPosition.z = 0;
		
		var worldPosition = uiCamera.ScreenToWorldPoint(screenPosition);
		// Places the effect 10 world units beyond the camera along z. For a camera at z = -10, the
		// effect sits at z = 0.
		worldPosition.z = uiCamera.transform.position.z + 10;
		screenFx.transform.position = worldPosition;
		ParticleSystemPlayHelper.PlayFx(screenFx,true);
	}

	//将所有文本的阴影移除
	[ContextMenu("Remove All Text Shadow")]
	public void RemoveTextShadow()
	{
		Text[] allTexts = GetComponentsInChildren<Text> (true);
		foreach (Text t in allTexts) {
			Shadow shadow = t.GetComponent<Shadow>();
			if(shadow)
			{
				DestroyImmediate(shadow);
			}
		}
	}

	[ContextMenu("Remove Unused Raycast Receiver")]
	public void RemoveRaycastReceiver()
	{
		// Scans every child Graphic, including inactive ones, and keeps raycasting on only those
		// whose own GameObject has an event handler component. A plain Image under a Button's
		// GameObject therefore loses raycasting.
		Graphic[] graphicsAll = GetComponentsInChildren<Graphic> (true);
		foreach (Graphic g in graphicsAll) {
			if(g.GetComponent<UnityEngine.EventSystems.IEventSystemHandler>() != null)
			{
				g.raycastTarget = true;
			}
			else
			{
				g.raycastTarget = false;
			}
		}
	}

	[ContextMenu("Dump Info")]
	public void Dump()
	{
		Image[] images = GetComponentsInChildren<Image> (true);
		foreach (Image image in images) {
			if(image.type == Image.Type.Sliced)
			{
				// Passing the image as context lets a click on the log entry select that object.
				Debug.Log(image.name,image);
			}

		}
	}

	[ContextMenu("GetTextFont")]
	public void GetTextFont()
	{
		Text[] allTexts = GetComponentsInChildren<Text> (true);
		foreach (Text t in allTexts) 
		{
			// Only texts still using the reference label's font are switched, so texts already on
			// other fonts are left alone.
			if(t.font == referenceText.font)
			{
				t.font = font;
			}
		}
	}
}
