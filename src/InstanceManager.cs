/*
 * Holds scene references to view models and pet builders that are set in the inspector, and makes
 * them reachable from other scripts through a static Instance. For example, LadderGroupUpViewModel
 * reaches collectReward through it.
 */
using UnityEngine;

public class InstanceManager : MonoBehaviour {

	public ShopViewModel shopViewModel;
	public MainMenuViewModel mainMenu;
	public RoleViewModel roleViewModel;
	public WeaponViewModel weaponViewModel;

    public LevelNodeViewModel levelNode;
    public StarTreasureViewModel starTreasureViewModel;
    public CollectFragmentViewModel collectFragment;
    public CollectRewardViewModel collectReward;
    public RuleViewModel ruleViewModel;
    public GeneralRewardPopViewModel generalReward;
    public ItemInfoViewModel itemInfoViewModel;
	public ToastViewModel toast;
    public LadderViewModel ladderViewModel;

    public GameObject eventSystem;

	#region Relay
	[Header("Relay")]
	public CharacterRelayViewModel relay;
	#endregion

	#region PetSort

	[Header("Pet")]
	public SortPetViewModel sortPet;

	public PetBuilder petSlotA;

	public PetBuilder petSlotB;

	internal bool lockUnlockSlotAction = false;

	#endregion

	#region Singleton
	private static InstanceManager instance;

	public static InstanceManager Instance
	{
		get
		{
			// Awake normally sets the field. The scene search covers a read that happens before
			// Awake, or after OnDestroy has cleared the field.
			if (instance == null)
			{
				instance = FindObjectOfType<InstanceManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}
	#endregion
}
