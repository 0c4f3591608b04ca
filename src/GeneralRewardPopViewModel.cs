/*
 * Shows the reward pop-up for newly unlocked items and systems through data binding. Start builds
 * ConfirmCommand and registers the component as a bind source under BindName, and OnDestroy
 * removes it. Each Claim or Unlock method first sets EnableItemState, then fills the bound name,
 * grade icon and flags, hands the item model to PopCharacterController and opens the
 * "CollectionMessageBox". Confirming runs FinishClaim, which closes that box, destroys any model
 * this component instantiated, pulses ConfirmButton and, for an evolve unlock, pushes the weapon
 * evolve panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Gravity.DataBinding;
using Gravity.DravoRo;

/// <summary>
/// 这个是弹出的获得物品界面视图控制器
/// </summary>
public class GeneralRewardPopViewModel : BindableMonoBehaviour
{
	private const string BindName = "GeneralRewardPopViewModel";
	
	/// <summary>
	/// Bound through EnableItemState; the Claim methods set 0, 1, 2 and 6 from an item model, while
	/// EnchantSuccess, UnlockEvolveSystem and UnlockWeaponSkillRunes set 3, 4 and 5 with no model.
	/// </summary>
	public enum ItemState{
		UnlockNewCharacter  = 0, 
		UnlockNewPet        = 1, 
		UnlockNewWeapon     = 2,
        UnlockEnchant       = 3,
        UnlockEvolve        = 4, 
        UnlockWeaponRunes   = 5,
        UnlockAccessory     = 6,
    }

	/// <summary>
	/// Instance made by the load helpers; the helpers, FinishClaim and OnDestroy all destroy the
	/// old one and null the field first, so at most one exists at a time.
	/// </summary>
	private GameObject currentModel;

	/// <summary>
	/// Rotation, per-axis scale multiplier and local position for character models in
	/// LoadCharacterModelSuccess; the pet fields below play the same roles in LoadPetModelSuccess.
	/// </summary>
	[SerializeField]
    [Rotation]
	private Quaternion rotationOffset;
	[SerializeField]
	private Vector3 scaleFactor = new Vector3(100, 100, 100);
	[SerializeField]
	private Vector3 positionOffset = new Vector3(0, 0, 200);

	[SerializeField]
    [Rotation]
	private Quaternion petRotationOffset;
	[SerializeField]
	private Vector3 petScaleFactor = new Vector3(200, 200, 200);
	[SerializeField]
	private Vector3 petPositionOffset = new Vector3(0, 0, 200);

	public ICommand ConfirmCommand { get; private set; }

    int confirmButton = 0;
    ItemState enableItemState;
    bool isWomanModel;
    //默认是false
    bool isShowAccessoryManager =false;
    string name;
    string description;
    string gradeIconName;
    string iconName;

    public int ConfirmButton
	{
		get{ return confirmButton; }
		set
        {
			SetProperty( ref confirmButton , value , "ConfirmButton" );
		}
	}
	
	public ItemState EnableItemState
	{
		get{ return enableItemState; }
		set
        {
			SetProperty( ref enableItemState , value , "EnableItemState" );
        }
	}

    public bool IsWomanModel
    {
        get { return isWomanModel; }
        set
        {
            SetProperty(ref isWomanModel, value, "IsWomanModel");
        }
    }
    /// <summary>
    /// 是否要展示饰品系统
    /// </summary>
    public bool IsShowAccessoryManager
    {
        get { return isShowAccessoryManager; }
        set
        {
            SetProperty(ref isShowAccessoryManager, value, "IsShowAccessoryManager");
        }
    }
    public string Name
    {
        get { return name; }
        set
        {
            SetProperty(ref name, value, "Name");
        }
    }

	public string Description
	{
		get{ return description; }
		set
        {
			SetProperty( ref description , value , "Description" );
        }
	}

	public string GradeIconName
	{
		get{ return gradeIconName; }
		set
        {
			SetProperty( ref gradeIconName , value , "GradeIconName" );
        }
	}

    public string IconName
    {
        get { return iconName; }
        set
        {
            SetProperty(ref iconName, value, "IconName");
        }
    }

	void Start()
	{
        ConfirmCommand = new RelayCommand( FinishClaim , null );
       
        BindUtility.AddSource( this , BindName );
	}

	void OnDestroy()
	{
		if( currentModel != null )
		{
			GameObject.Destroy( currentModel );
			currentModel = null;
		}

		BindUtility.RemoveSource( this );
	}

	void FinishClaim()
	{
		MessageBoxManager.Instance.Close( "CollectionMessageBox" ,true);

        if ( currentModel != null )
		{
			GameObject.Destroy( currentModel );
			currentModel = null;
		}
		// Raising and then resetting gives the binding two successive values, so a view watching
		// ConfirmButton sees a change on every confirm while the stored value stays 0 between
		// pop-ups.
		ConfirmButton ++;
		ConfirmButton = 0;
        // Only UnlockEvolve moves on to another screen; the other states just end after the box
        // and model are gone.
        if ( EnableItemState == ItemState.UnlockEvolve)
        {
            ScreenManagerEx.Instance.PushState("WeaponEvolvePanel");
        }
        else if ( EnableItemState == ItemState.UnlockWeaponRunes)
        {

        }
		PlayGetRewardAudio ();
    }

	/// <summary>
	/// Reacts only to characters and pets, and both leave EnableItemState at UnlockNewCharacter;
	/// only the character branch casts and creates a model, and any other type returns after the
	/// state change without opening the box.
	/// </summary>
	public void ClaimNewModel( IGrowthUpItemModel itemModel )
	{
		EnableItemState = ItemState.UnlockNewCharacter;
        if ( itemModel.ModelItemType == ItemType.Character)
        {
            GradeIconName = itemModel.GradeImageName;
            Name = itemModel.Name;
            CharacterItemModel characterItemModel = itemModel as CharacterItemModel;
            PopCharacterController.Instance.CreateModel(characterItemModel);
        }
        else if (itemModel.ModelItemType == ItemType.Pet)
        {
            GradeIconName = itemModel.GradeImageName;
            Name = itemModel.Name;
        }
        else
        {
            return;
        }
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }
	public void ClaimNewCharacter(CharacterItemModel itemModel)
	{
		// The state is set before the type check, here and in the Claim methods below, so a
		// mismatched model still changes EnableItemState but opens nothing.
		EnableItemState = ItemState.UnlockNewCharacter;
        if ( itemModel.ModelItemType != ItemType.Character)
        {
            return;
        }
        GradeIconName = itemModel.GradeImageName;
        Name = itemModel.Name;
        // Only MC_YQH sets IsWomanModel; every other character clears it, so the previous claim's
        // value never carries over.
        if (itemModel.CharacterType == CharacterEnum.MC_YQH)
        {
            IsWomanModel = true;
        }
        else
        {
            IsWomanModel = false;
        }
        PopCharacterController.Instance.CreateModel(itemModel);
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    public void ClaimNewPet(PetItemModel itemModel)
    {
        EnableItemState = ItemState.UnlockNewPet;
        if (itemModel.ModelItemType != ItemType.Pet)
        {
            return;
        }
        GradeIconName = itemModel.GradeImageName;
        Name = itemModel.Name;

        PopCharacterController.Instance.CreateModel(itemModel);
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }
	public void ClaimNewWeapon(WeaponItemModel itemModel)
	{
		EnableItemState = ItemState.UnlockNewWeapon;
        // Weapons are checked by ItemType rather than ModelItemType and are named from WeaponName.
        if ( itemModel.ItemType != ItemType.Weapon)
        {
            return;
        }
        GradeIconName = itemModel.GradeImageName;
        Name = itemModel.WeaponName;

        PopCharacterController.Instance.CreateModel(itemModel);
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }


    public void ClaimNewAccessory(AccessoryItemModel itemModel)
    {
        EnableItemState = ItemState.UnlockAccessory;
        if (itemModel.ModelItemType != ItemType.Accessory)
        {
            return;
        }
        // IsWomanModel follows the character that owns the accessory: true only when the owner is
        // MC_YQH, and false when there is no owner ID.
        string ownerItemID = itemModel.NestAccessoryData.OwnerItemID;
        if (!string.IsNullOrEmpty(ownerItemID))
        {
            var paramItemData = GameDataSet.Instance.GetCharacterItemData(ownerItemID);
            if (paramItemData.Character == CharacterEnum.MC_YQH)
            {
                IsWomanModel = true;
            }
            else
            {
                IsWomanModel = false;
            }
        }
        else
        {
            IsWomanModel = false;
        }
        
        // Only shoes switch IsShowAccessoryManager on; every other accessory type clears it.
        if (itemModel.AccessoryType == AccessoryType.Shoes)
        {
            IsShowAccessoryManager = true;
        }
        else
        {
            IsShowAccessoryManager = false;
        }

        GradeIconName = itemModel.GradeImageName;
        Name = itemModel.Name;

        PopCharacterController.Instance.CreateModel(itemModel);
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    /// <summary>
    /// Sets IconName and Description but leaves Name and GradeIconName at whatever the last claim
    /// set.
    /// </summary>
    public void EnchantSuccess(string iconName , string desc)
    {
        IconName = iconName;
        Description = desc;
        EnableItemState = ItemState.UnlockEnchant;
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    public void UnlockEvolveSystem()
    {
        EnableItemState = ItemState.UnlockEvolve;
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    public void UnlockWeaponSkillRunes()
    {
        EnableItemState = ItemState.UnlockWeaponRunes;
        MessageBoxManager.Instance.Open("CollectionMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    /// <summary>
    /// Replaces currentModel with a new instance under the NewCharacterModel group root. Scale is
    /// the prefab's own scale times scaleFactor per axis, so a (1, 1, 1) prefab with the default
    /// factor becomes (100, 100, 100). Position is set relative to the root, but rotation is set in
    /// world space.
    /// </summary>
    private void LoadCharacterModelSuccess(GameObject prefab)
	{
		if( currentModel != null )
		{
			GameObject.Destroy( currentModel );
			currentModel = null;
		}

		GameMainMenuModelManager ob = GameMainMenuModelManager.GetInstance();
		ob.ActiveModelGroup( "NewCharacterModel" , true );
		GameObject modelRoot = ob.GetItemModel( "NewCharacterModel" );
	
		currentModel = Instantiate( prefab );
		currentModel.transform.parent = modelRoot.transform;

		Vector3 v = prefab.transform.localScale;
		v = new Vector3( v.x * scaleFactor.x , v.y * scaleFactor.y , v.z * scaleFactor.z );
		currentModel.transform.localScale = v;
		currentModel.transform.localPosition = positionOffset;
		currentModel.transform.rotation = rotationOffset;

		ChangeModelLayer( currentModel.transform );
	}
	
	/// <summary>
	/// Same steps as LoadCharacterModelSuccess, using the NewPetModel group and the pet fields; the
	/// default petScaleFactor turns a (1, 1, 1) prefab into (200, 200, 200).
	/// </summary>
	private void LoadPetModelSuccess(GameObject prefab)
	{
		if( currentModel != null )
		{
			GameObject.Destroy( currentModel );
			currentModel = null;
		}
		
		GameMainMenuModelManager ob = GameMainMenuModelManager.GetInstance();
		ob.ActiveModelGroup( "NewPetModel" , true );
		GameObject modelRoot = ob.GetItemModel( "NewPetModel" );
		
		currentModel = Instantiate( prefab );
		currentModel.transform.parent = modelRoot.transform;
		
		Vector3 v = prefab.transform.localScale;
		v = new Vector3( v.x * petScaleFactor.x , v.y * petScaleFactor.y , v.z * petScaleFactor.z );
		currentModel.transform.localScale = v;
		currentModel.transform.localPosition = petPositionOffset;
		currentModel.transform.rotation = petRotationOffset;
		
		ChangeModelLayer( currentModel.transform );
	}

	/// <summary>
	/// Moves the root and its direct children onto the UI layer; deeper descendants keep their
	/// layers because the loop does not recurse.
	/// </summary>
	private void ChangeModelLayer( Transform model )
	{
		if( model == null ){ return; }

        model.gameObject.layer = LayerMask.NameToLayer( "UI" );

        foreach ( Transform child in model )
        {
            child.gameObject.layer = LayerMask.NameToLayer( "UI" );
        }
	}
    /// <summary>
    /// Coroutine that yields until Resources finishes loading and then passes the asset to
    /// callBack. The asset is null when nothing is found at path or it is not a GameObject, and the
    /// callback receives that null.
    /// </summary>
    System.Collections.IEnumerator LoadModelPrefabAsync( string path , Action<GameObject > callBack)
    {
        ResourceRequest request = Resources.LoadAsync( path, typeof(GameObject));
        yield return request;
        GameObject modelPrefab = request.asset as GameObject;
        if (callBack != null)
        {
            callBack(modelPrefab);
        }
    }

    /// <summary>
    /// The sound is skipped when no GameAudioManager instance is available.
    /// </summary>
    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

	private void PlayGetRewardAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Acquire);
        }
    }
}
