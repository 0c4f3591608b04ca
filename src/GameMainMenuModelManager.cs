/*
 * Manages scene anchor points for menu 3D models, configured in the inspector as ModelItem entries
 * and indexed by name in Awake. LoadModel and LoadGetModel load a prefab asynchronously from
 * Resources. Their callback instantiates it under the anchor's root, resets its transform, applies
 * a layer and records it in the anchor's model list; LoadGetModel also fires a GetModel animator
 * trigger. Other methods show or hide anchors and models, fire animator triggers, or destroy
 * everything recorded under an anchor. One instance is reached through GetInstance and the static
 * helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds named anchor points, each with a root object and the models loaded under it. Each load
/// keeps its own anchor name and layer until its callback runs.
/// </summary>
public class GameMainMenuModelManager : MonoBehaviour {

	public const string LotteryBoxs = "LotteryBoxs";
	public const string PetModelPoint = "PetModel";
	public const string AwardModelPoint = "AwardModelPoint";
	public const string PokerCardPoint = "PokerCardPoint";
	public const string GetModelRewardModelPoint = "GetModelRewardModelPoint";
	public const string PetLotteryShopPoint ="PetLotteryShopPoint";
	public const string PetLotteryEggPoint = "PetLotteryEggPoint";
	public const string OpenAdvancedPetLotteryEgg = "OpenAdvancedPetLotteryEgg";
	public const string OpenNormalPetLotteryEgg = "OpenNormalPetLotteryEgg";

	public const string GetWeaponModelRewardModelPoint = "GetWeaponModelRewardModelPoint";
	public const string GetWeaponModelRewardModelPoint_Other = "GetWeaponModelRewardModelPoint_Other";
	public const string FirstPayPetPointString ="FirstPayPetPoint";
	public const string StoryModelRolePointString ="StoryModelRolePoint";
	public const string CollectPetModelPointString="CollectPetModelPoint";
	public const string RolePayPointString ="RolePayPoint";

	public const string CharacterModel = "CharacterModel";
	public const string PetModel = "PetModel";
	public const string WeaponModel= "WeaponModel";

	public const string MainMenuScene = "MainMenuScene";
	public const string RoleScene = "RoleScene";
	public const string WeaponScene = "WeaponScene";

	public const string NormalTimeGachabox  = "NormalTimeGachabox";
	public const string MiddleTimeGachabox = "MiddleTimeGachabox";
	public const string AdvanceTimeGachabox  = "AdvanceTimeGachabox";

	public const string NormalPetGachabox = "NormalPetGachabox";
	public const string AdvancePetGachabox = "AdvancePetGachabox";

	public const string NormalPetIdle = "NormalPetIdle";
	public const string AdvancePetIdle = "AdvancePetIdle";

	public const string TimeGacbaboxIdle = "TimeGacbaboxIdle";
	public const string NormalTimeGachaboxIdleGroup = "NormalTimeGachaboxGroup";
	public const string NewCharacterModel = "NewCharacterModel";
	public const string NewPetModel = "NewPetModel";
	public const string PreviewRoleModel= "PreviewModel";
    public const string WeaponShadow = "WeaponShadow";
	public const string PetSlotA = "PetSlotA";
	public const string PetSlotB= "PetSlotB";

	/// <summary>
	/// One anchor: its inspector name, the root that models are parented to, and the instances
	/// loaded there.
	/// </summary>
	[System.Serializable]
	public class ModelItem
	{
		public string name;
		public GameObject root;
		public List<GameObject> models;
	}
	
	public List<ModelItem> mainMenuModels;
	/// <summary>
	/// modelPoint and layer are scratch fields shared by all loads. Each load callback rewrites
	/// them before UpdateModel or UpdateGetModel reads them.
	/// </summary>
	private string modelPoint;
	private Dictionary<string, ModelItem> mainMenuModelsDic;
	private static GameMainMenuModelManager instance;
	private Vector3 localposition;
	private Vector3 rotationAxis;
	private float rotationAngle;
	private bool restModel;
	private int layer ;

	public static GameMainMenuModelManager GetInstance(){
		if(instance == null){
			// Falls back to a scene search when no instance is cached, as happens after OnDisable
			// clears it.
			instance = FindObjectOfType<GameMainMenuModelManager>();
		}
		return instance;
	}

	//init ui model
	void Awake()
	{
		mainMenuModelsDic = new Dictionary<string, ModelItem>();
		foreach(ModelItem item in mainMenuModels)
		{
			// Dictionary.Add throws on a repeated key, so every inspector entry needs a distinct
			// name.
			mainMenuModelsDic.Add(item.name, item);
		}

		instance = this;

	}

	void OnDisable()
	{
		// Clearing the cache makes the next GetInstance search the scene again.
		instance = null;
	}

	public void UnloadModel(string name)
	{
		if(!mainMenuModelsDic.ContainsKey(name))
		{
			return;
		}
		
		ModelItem modelItem = mainMenuModelsDic[name];
		// Removes the first model until the list is empty. Object.Destroy takes effect at the end
		// of the frame, but the list itself is empty as soon as this returns.
		while(modelItem.models.Count > 0)
		{
			GameObject model = modelItem.models[0];
			modelItem.models.Remove(model);
			Object.Destroy(model);
		}
	}

	public GameObject GetItemModel(string name)
	{
		if(string.IsNullOrEmpty(name))
		{
			return null;
		}

		if (!mainMenuModelsDic.ContainsKey (name)) {
			return null;
		}

		// Returns the anchor's root, not a loaded model, and null for an empty or unknown name.
		return mainMenuModelsDic[name].root;
	}

	/// <summary>
	/// The anchor name and layer are captured per load and written into the shared fields just
	/// before the callback reads them.
	/// </summary>
	public void LoadModel(string name, string modelPath, int layer = 0)
	{
		if(string.IsNullOrEmpty(modelPath))
		{
			return;
		}
		modelPoint = name;

		string path = modelPath;
		this.layer = layer;
		// The callback writes this load's name and layer back into the shared fields, because
		// another load may have overwritten them while this one was in flight.
		StartCoroutine(LoadModelPrefabAsync(path, prefab => { modelPoint = name; this.layer = layer; UpdateModel(prefab); }));
	}

	public void LoadGetModel(string name,string modelPath,int layer =0)
	{
		if(string.IsNullOrEmpty(modelPath))
		{
			return;
		}
		modelPoint = name;

		string path = modelPath;
		this.layer = layer;
		StartCoroutine(LoadModelPrefabAsync(path, prefab => { modelPoint = name; this.layer = layer; UpdateGetModel(prefab); }));
	}

	public void SetModelAnimatorTrigger(string name, string triggerName)
	{
		if(!mainMenuModelsDic.ContainsKey(name)
		   || string.IsNullOrEmpty(triggerName))
		{
			return;
		}

		Animator animator = null;
		ModelItem modelItem = mainMenuModelsDic[name];
		if(modelItem.root != null)
		{
			// GetComponentInChildren searches the root and its descendants, so the first Animator
			// found receives the trigger, and it may belong to a loaded model.
			animator = modelItem.root.GetComponentInChildren<Animator>();
			if(animator != null)
			{
				animator.SetTrigger(triggerName);
			}
		}
	}

	public void SetRootAnimatorTrigger(string name,string triggerName)
	{
		if(!mainMenuModelsDic.ContainsKey(name)
			|| string.IsNullOrEmpty(triggerName))
		{
			return;
		}
		Animator animator = null;
		ModelItem modelItem = mainMenuModelsDic[name];
		if(modelItem.root != null)
		{
			// Unlike SetModelAnimatorTrigger, only an Animator on the root itself is used.
			animator = modelItem.root.GetComponent<Animator>();
			if(animator != null)
			{
				animator.SetTrigger(triggerName);
			}
		}
	}
	
	//called when LoadModelPrefabAsync ended
	void UpdateModel(GameObject prefab)
	{
		if(!mainMenuModelsDic.ContainsKey(modelPoint))
		{
			return;
		}

		ModelItem modelItem = mainMenuModelsDic[modelPoint];

		GameObject model = (GameObject)GameObject.Instantiate(prefab);
		if(model == null)
		{
			return;
		}

		// The model is parented, then reset to the anchor's origin with identity rotation and unit
		// scale, so it sits exactly at its anchor.
		model.transform.parent = modelItem.root.transform;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;

		if(modelItem.models == null)
		{
			modelItem.models = new List<GameObject>();
		}

		if(restModel)
		{
			model.transform.localPosition = localposition;
			model.transform.Rotate(rotationAxis, rotationAngle);
			restModel = false;
		}
		SetModelLayer(model.transform,layer);
		// The layer is reset to 0 once applied, and each load sets it again before its callback
		// runs.
		layer = 0;

		modelItem.models.Add(model);
	}

	void UpdateGetModel(GameObject prefab)
	{
		if(!mainMenuModelsDic.ContainsKey(modelPoint))
		{
			return;
		}
		
		ModelItem modelItem = mainMenuModelsDic[modelPoint];
		
		GameObject model = (GameObject)GameObject.Instantiate(prefab);
		if(model == null)
		{
			return;
		}
		
		model.transform.parent = modelItem.root.transform;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;
		
		if(modelItem.models == null)
		{
			modelItem.models = new  List<GameObject>();
		}
		
		if(restModel)
		{
			model.transform.localPosition = localposition;
			model.transform.Rotate(rotationAxis, rotationAngle);
			restModel = false;
		}
		SetModelLayer(model.transform,layer);
		layer =0;
		modelItem.models.Add(model);
		// Only LoadGetModel plays the GetModel trigger, on the first Animator found in the new
		// model.
		Animator animator =model.GetComponentInChildren<Animator>();
		if(animator!=null){
			animator.SetTrigger("GetModel");
		}

	}

	void SetModelLayer(Transform modelTransform,int layer){
		//set top parent layer
		if(modelTransform == null)
		{
			return;
		}
		modelTransform.gameObject.layer = layer;
		// Enumerating a Transform yields only its direct children, so the layer reaches the root
		// and one level below, and deeper descendants keep their own layer.
		foreach(Transform t in modelTransform)
		{
			t.gameObject.layer = layer;
		}
	}

	//ui control function

	public void ActiveModelGroup(string name, bool isActive)
	{
		ModelItem item;
		if(!mainMenuModelsDic.TryGetValue(name, out item))
		{
			return;
		}

		if(item.root == null)
		{
			return;
		}

		item.root.SetActive(isActive);
	}

	public void ActiveModelItem(string name, bool isActive)
	{
		if(!mainMenuModelsDic.ContainsKey(name))
		{
			return;
		}

		// The anchor root is always switched on, even when hiding, so isActive decides only the
		// loaded models' visibility.
		mainMenuModelsDic[name].root.SetActive(true);
		foreach(GameObject go in mainMenuModelsDic[name].models)
		{
			go.SetActive(isActive);
		}

	}

	/// <summary>
	/// The static helpers all route through GetInstance, so they need an active manager in the
	/// scene.
	/// </summary>
	public static void ActiveModels(string name)
	{
		GetInstance().ActiveModelItem(name, true);
	}

	public static void InActiveModels(string name)
	{
		GetInstance().ActiveModelItem(name,false);
	}

	public static void SetActiveModels(string name, bool isActive)
	{
		GetInstance().ActiveModelItem(name,isActive);
	}

	IEnumerator LoadModelPrefabAsync(string path, System.Action<GameObject> callBack)
	{
		ResourceRequest request = Resources.LoadAsync<GameObject>(path);
		yield return request;

		// The asset is null when nothing of GameObject type is found at the path, and the callback
		// is still invoked with that null.
		GameObject modelPrefab = request.asset as GameObject;
		if(callBack != null)
		{
			callBack(modelPrefab);
		}
	}
}
