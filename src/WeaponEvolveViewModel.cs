/*
 * Drives the weapon evolve screen: exposes values read from the currently selected weapon as
 * bindable properties and turns button commands into star-level upgrade requests. Start builds the
 * commands, hooks EnterPanel and ExitPanel to the "WeaponEvolvePanel" screen state and registers
 * this object as a binding source. EnterPanel (or Init) picks up the bag's current weapon,
 * rebuilds the fragment cost list, subscribes to the server's upgrade reply and refreshes every
 * binding. ExitPanel (or Release) clears the weapon and unsubscribes. Most getters dereference
 * currentSelectWeapon, so they throw NullReferenceException if read while no weapon is held.
 */
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.Octagon;
using System;
using UnityEngine;

public class WeaponEvolveViewModel : BindableMonoBehaviour, IViewTestHandler
{
	private const string BindName = "WeaponEvolveViewModel";

	private WeaponItemModel currentSelectWeapon;

	private ObservableList<EvolveFragmentItemModel> fragmentsContainer;

	/// <summary>
	/// The three button counters are pulsed: an action sets one to a nonzero value and then back to
	/// 0, so it always rests at 0 and every press starts from the same value.
	/// </summary>
	private int upgradeButton;

	private int previewNextButton;

	private int exitButton;

	private AnimatorTrigger upgradeFxEvent = new AnimatorTrigger();

	public int ExitButton
	{
		get
		{
			return this.exitButton;
		}
		set
		{
			base.SetProperty<int>(ref this.exitButton, value, "ExitButton");
		}
	}

	public int PreviewNextButton
	{
		get
		{
			return this.previewNextButton;
		}
		set
		{
			base.SetProperty<int>(ref this.previewNextButton, value, "PreviewNextButton");
		}
	}

	public int UpgradeButton
	{
		get
		{
			return this.upgradeButton;
		}
		set
		{
			base.SetProperty<int>(ref this.upgradeButton, value, "UpgradeButton");
		}
	}

	public AnimatorTrigger UpgradeFxEvent
	{
		get
		{
			return this.upgradeFxEvent;
		}
		set
		{
			base.SetProperty<AnimatorTrigger>(ref this.upgradeFxEvent, value, "UpgradeFxEvent");
		}
	}

	public ObservableList<EvolveFragmentItemModel> FragmentsContainer
	{
		get
		{
			return this.fragmentsContainer;
		}
		set
		{
			base.SetProperty<ObservableList<EvolveFragmentItemModel>>(ref this.fragmentsContainer, value, "FragmentsContainer");
		}
	}

	public string EvolveBtnDesc
	{
		get
		{
			// The hint-text template is filled with the normal evolve icon name as argument 0 and
			// the price as argument 1.
			int evolveCurrencyCostPrice = this.currentSelectWeapon.EvolveCurrencyCostPrice;
			return string.Format(GameDataSet.GetHintText("BtnBuyEmojiText"), this.currentSelectWeapon.CostEvolveIconName, evolveCurrencyCostPrice);
		}
	}

	public int StarLevelIndex
	{
		get
		{
			// The star level is clamped into 0..MaxStarLevel so that it can be used as an index.
			return Mathf.Clamp(this.currentSelectWeapon.StarLevel, 0, this.currentSelectWeapon.MaxStarLevel);
		}
	}

	public int NextStarLevelIndex
	{
		get
		{
			// At the top level both indices are equal. For example, with StarLevel 5 and
			// MaxStarLevel 5, 6 clamps to 5.
			return Mathf.Clamp(this.currentSelectWeapon.StarLevel + 1, 0, this.currentSelectWeapon.MaxStarLevel);
		}
	}

	public bool IsMaxStarLevel
	{
		get
		{
			return this.currentSelectWeapon.IsMaxStarLevel;
		}
	}

	public string EvolveBtnCostIconName
	{
		get
		{
			return this.currentSelectWeapon.CostEvolveIconName;
		}
	}

	public string FianlEvolveBtnCostIconName
	{
		get
		{
			return this.currentSelectWeapon.FinalEvolveCostIconName;
		}
	}

	public float EvolveAttack
	{
		get
		{
			return this.currentSelectWeapon.EvolveAttack;
		}
	}

	public float NextEvolveAttack
	{
		get
		{
			return this.currentSelectWeapon.NextEvolveAttack;
		}
	}

	public string EvolveGrade
	{
		get
		{
			return this.currentSelectWeapon.EvolveGrade;
		}
	}

	public string NextEvolveGrade
	{
		get
		{
			return this.currentSelectWeapon.NextEvolveGrade;
		}
	}

	public string FinalEvolveBtnDesc
	{
		get
		{
			int finalEvolveCostPrice = this.currentSelectWeapon.FinalEvolveCostPrice;
			// A CNY price shows the final-cost icon name directly followed by the price digits.
			// Any other currency uses the shared hint template with the normal evolve icon name.
			if (this.currentSelectWeapon.FinalEvolveCostType == CurrencyType.CNY)
			{
				return $"{this.currentSelectWeapon.FinalEvolveCostIconName}{this.currentSelectWeapon.FinalEvolveCostPrice}";
			}
			return string.Format(GameDataSet.GetHintText("BtnBuyEmojiText"), this.currentSelectWeapon.CostEvolveIconName, finalEvolveCostPrice);
		}
	}

	public string CurrentAttackName
	{
		get
		{
			return this.currentSelectWeapon.AttackName;
		}
	}

	public string AttackIconName
	{
		get
		{
			return this.currentSelectWeapon.AttackIconName;
		}
	}

	public string AttackDesc
	{
		get
		{
			return this.currentSelectWeapon.AttackDesc;
		}
	}

	public string NextAttackName
	{
		get
		{
			return this.currentSelectWeapon.NextAttackName;
		}
	}

	public string NextAttackDesc
	{
		get
		{
			return this.currentSelectWeapon.NextAttackDesc;
		}
	}

	public ICommand EvolveCommand
	{
		get;
		private set;
	}

	public ICommand FinalEvolveCommand
	{
		get;
		private set;
	}

	public ICommand CloseEvolutionCommand
	{
		get;
		private set;
	}

	public ICommand CurrentAttackPreview
	{
		get;
		private set;
	}

	public ICommand NextAttackPreview
	{
		get;
		private set;
	}

	private void Start()
	{
		// Each command wraps a private method. The views invoke these; nothing in this class calls
		// them directly.
		this.EvolveCommand = new RelayCommand(new Action(this.UpgradeWeaponStarLevelAction), null);
		this.FinalEvolveCommand = new RelayCommand(new Action(this.UpgradeWeaponStarLevelFianlAction), null);
		this.CloseEvolutionCommand = new RelayCommand(new Action(this.CloseEvolutionPanel), null);
		this.CurrentAttackPreview = new RelayCommand(new Action(this.PreviewCurrentAttack), null);
		this.NextAttackPreview = new RelayCommand(new Action(this.PreviewNextAttack), null);
		this.FragmentsContainer = new ObservableList<EvolveFragmentItemModel>();
		// Screen-state enter and exit for "WeaponEvolvePanel" call EnterPanel and ExitPanel, which
		// do the per-visit setup and teardown.
		ScreenManagerEx.Instance.RegisterStateEvent("WeaponEvolvePanel", new Action(this.EnterPanel), new Action(this.ExitPanel));
		BindUtility.AddSource(this, BindName);
	}

	private void OnDestroy()
	{
		// Unregistering happens only while the ScreenManager instance still exists. During
		// teardown it may already be destroyed.
		if (ScreenManager.Instance)
		{
			ScreenManagerEx.Instance.UnregisterStateEvent("WeaponEvolvePanel", new Action(this.EnterPanel), new Action(this.ExitPanel));
		}
		BindUtility.RemoveSource(this);
	}

	private void ExitPanel()
	{
		this.currentSelectWeapon = null;
		// Removing the handler stops upgrade replies from touching the scene after the panel
		// closes. Delegate equality lets a new delegate for the same method remove the earlier
		// one.
		ClientService.Instance.ReplyUpgradeWeaponStarLevelEvent -= new Action<InventoryResult>(this.clientService_ReplyUpgradeItemStarLevelEvent);
		CharacterCustomManager.GetInstance().ResumeWeaponEvolveModels();
		GameMainMenuModelManager gameMainMenuModelManager = GameMainMenuModelManager.GetInstance();
		gameMainMenuModelManager.ActiveModelGroup("MainMenuScene", true);
		gameMainMenuModelManager.ActiveModelGroup("RoleScene", false);
		MainMenuCameraGroupManager mainMenuCameraGroupManager = MainMenuCameraGroupManager.GetInstance();
		mainMenuCameraGroupManager.ActiveSingleCamera("MainMenuCharacter");
		// Pulses ExitButton after the scene and cameras are switched back to the main menu.
		this.ExitButton++;
		this.ExitButton = 0;
	}

	private void EnterPanel()
	{
		CharacterItemModel currentCharacterItem = BagManager.Instance.CurrentCharacterItem;
		this.currentSelectWeapon = BagManager.Instance.CurrentWeaponItem;
		// Must follow the weapon assignment, because UpdateEvolveFragmentData reads IsMaxStarLevel
		// and the cost list from currentSelectWeapon.
		this.UpdateEvolveFragmentData();
		// Each EnterPanel adds one subscription and each ExitPanel removes one. Entering twice
		// without exiting would run the reply handler twice.
		ClientService.Instance.ReplyUpgradeWeaponStarLevelEvent += new Action<InventoryResult>(this.clientService_ReplyUpgradeItemStarLevelEvent);
		MainMenuCameraGroupManager mainMenuCameraGroupManager = MainMenuCameraGroupManager.GetInstance();
		mainMenuCameraGroupManager.ActiveSingleCamera("WeaponPanel");
		GameMainMenuModelManager gameMainMenuModelManager = GameMainMenuModelManager.GetInstance();
		gameMainMenuModelManager.ActiveModelGroup("CharacterModel", true);
		gameMainMenuModelManager.ActiveModelGroup("MainMenuScene", false);
		gameMainMenuModelManager.ActiveModelGroup("RoleScene", true);
		CharacterCustomManager.GetInstance().ActiveWeaponEvolveModel(this.currentSelectWeapon.AssetName, this.currentSelectWeapon.NextAssetName, this.IsMaxStarLevel, this.currentSelectWeapon.IsDoubleHand);
		// Notified last, so bound views read the new weapon and the rebuilt fragment list in one
		// pass.
		base.NotifyAllPropertiesChanged();
	}

	private void clientService_ReplyUpgradeItemStarLevelEvent(InventoryResult result)
	{
		// Replies other than Success leave the view, the models and the audio untouched.
		if (result != InventoryResult.Success)
		{
			return;
		}
		// Rebuilds costs and bindings from currentSelectWeapon before the effect trigger and model
		// swap, so the screen shows the post-upgrade values.
		this.UpdateEvolveFragmentData();
		base.NotifyAllPropertiesChanged();
		this.UpgradeFxEvent.SetTrigger();
		CharacterCustomManager.GetInstance().ActiveWeaponEvolveModel(this.currentSelectWeapon.AssetName, this.currentSelectWeapon.NextAssetName, this.IsMaxStarLevel, this.currentSelectWeapon.IsDoubleHand);
		CharacterCustomManager characterCustomManager = CharacterCustomManager.GetInstance();
		// A double-handed weapon clears the DR slot and puts the asset in both SR and SL.
		// Otherwise SL and SR are cleared and the asset goes in DR alone.
		if (this.currentSelectWeapon.NestWeaponItemData.IsDoubleHand)
		{
			characterCustomManager.RemoveModel(CharacterElementType.WeaponDR);
			characterCustomManager.ChangeModel(CharacterElementType.WeaponSR, this.currentSelectWeapon.AssetName);
			characterCustomManager.ChangeModel(CharacterElementType.WeaponSL, this.currentSelectWeapon.AssetName);
		}
		else
		{
			characterCustomManager.RemoveModel(CharacterElementType.WeaponSL);
			characterCustomManager.RemoveModel(CharacterElementType.WeaponSR);
			characterCustomManager.ChangeModel(CharacterElementType.WeaponDR, this.currentSelectWeapon.AssetName);
		}
		this.PlayUpgradeAudio();
		InstanceManager.Instance.generalReward.ClaimNewWeapon(this.currentSelectWeapon);
	}

	private void UpgradeWeaponStarLevelAction()
	{
		// Nothing is sent for a weapon that is not owned. The false flag marks a normal upgrade,
		// unlike the true flag used by the final variant.
		if (this.currentSelectWeapon.IsOwnItem)
		{
			this.UpgradeButton++;
			this.UpgradeButton = 0;
			ClientService.Instance.ServerService.UpgradeWeaponStarLevel(this.currentSelectWeapon.ItemID, false);
		}
	}

	private void UpgradeWeaponStarLevelFianlAction()
	{
		if (this.currentSelectWeapon.IsOwnItem)
		{
			// The final upgrade sends the same request with true and, unlike the normal path, does
			// not pulse UpgradeButton.
			ClientService.Instance.ServerService.UpgradeWeaponStarLevel(this.currentSelectWeapon.ItemID, true);
		}
	}

	private void UpdateEvolveFragmentData()
	{
		// The list is cleared first, so at max star level it stays empty and no cost entries are
		// shown.
		this.FragmentsContainer.Clear();
		if (this.IsMaxStarLevel)
		{
			return;
		}
		WeaponEvolveCosts evolveCostFragments = this.currentSelectWeapon.EvolveCostFragments;
		// One view item is built per cost entry. It combines the fragment's game data, the
		// required amount and the bag's message for that fragment ID.
		foreach (WeaponFragment current in evolveCostFragments.Costs)
		{
			FragmentItemData fragmentItemData = GameDataSet.Instance.GetFragmentItemData(current.ItemID);
			EvolveFragmentItemModel evolveFragmentItemModel = new EvolveFragmentItemModel(fragmentItemData, current.Price);
			evolveFragmentItemModel.SetFragmentItemMsg(BagManager.Instance.GetFragmentMessage(current.ItemID));
			this.FragmentsContainer.Add(evolveFragmentItemModel);
		}
	}

	private void CloseEvolutionPanel()
	{
		this.PlayExitAudio();
		// RoleScene is re-activated before PopState leaves this screen state.
		GameMainMenuModelManager.GetInstance().ActiveModelGroup("RoleScene", true);
		ScreenManagerEx.Instance.PopState();
	}

	private void PreviewCurrentAttack()
	{
		WeaponItemModel model = this.currentSelectWeapon;
		// The current star level is passed in both level parameters. Closing the preview calls
		// OnExitPreviewPanel, which only plays the exit sound.
		SkillPreviewController.Instance.PreviewNormalAttack(model.StarLevel, model.AssetName, true, model.StarLevel, model.NestWeaponItemData.IsDoubleHand, new Action(this.OnExitPreviewPanel));
	}

	private void PreviewNextAttack()
	{
		this.PreviewNextButton++;
		this.PreviewNextButton = 0;
		CharacterItemModel currentCharacterItem = BagManager.Instance.CurrentCharacterItem;
		WeaponItemModel model = this.currentSelectWeapon;
		// Same preview call as for the current attack, but with the next star level and next asset
		// name.
		SkillPreviewController.Instance.PreviewNormalAttack(model.NextStarLevel, model.NextAssetName, true, model.NextStarLevel, model.NestWeaponItemData.IsDoubleHand, new Action(this.OnExitPreviewPanel));
	}

	private void OnExitPreviewPanel()
	{
		this.PlayExitAudio();
	}

	private void PlayConfirmAudio()
	{
		// Each audio helper checks that the audio manager instance exists before playing, so a
		// missing manager skips the sound silently.
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
		}
	}

	private void PlayExitAudio()
	{
		if (GameAudioManager.GetInstance())
		{
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
		}
	}

	private void PlayUpgradeAudio()
	{
		if (GameAudioManager.GetInstance())
		{
			// Upgrade uses the interrupting playback call, unlike the confirm and exit clicks.
			GameAudioManager.GetInstance().PlayeInterruptSingleAudio(AudioName.Upgrade);
		}
	}

	public void Init()
	{
		// Sets up the same data and subscription as EnterPanel, but without switching cameras or
		// model groups. Release is its counterpart.
		this.currentSelectWeapon = BagManager.Instance.CurrentWeaponItem;
		this.UpdateEvolveFragmentData();
		ClientService.Instance.ReplyUpgradeWeaponStarLevelEvent += new Action<InventoryResult>(this.clientService_ReplyUpgradeItemStarLevelEvent);
		base.NotifyAllPropertiesChanged();
	}

	public void Release()
	{
		this.currentSelectWeapon = null;
		// Unsubscribes the handler that Init added. Release does not undo any scene or camera
		// changes.
		ClientService.Instance.ReplyUpgradeWeaponStarLevelEvent -= new Action<InventoryResult>(this.clientService_ReplyUpgradeItemStarLevelEvent);
	}
}
