/*
 * Backs a minion selection screen: LoadData builds the item list from MinionData, gives each item
 * a select command and the details view model an equip command, then selects the first item.
 * Selecting copies the item's fields into CurrentMinionInfo and marks only that item selected;
 * equipping marks only the selected item equipped.
 */
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine;

public class ChooseMinionViewModel : BindableMonoBehaviour
{
	public ObservableList<MinionItem> MinionItemList
	{
		get
		{
			return minionItemList;
		}
	}

	public MinionInfoViewModel CurrentMinionInfo
	{
		get
		{
			return currentMinionInfo;
		}
		set
		{
			SetProperty(ref currentMinionInfo, value, "CurrentMinionInfo");
		}
	}
	

	private MinionInfoViewModel currentMinionInfo;
	private MinionItem selectedItem;
	
	private ObservableList<MinionItem> minionItemList;

	void Start()
	{
		// LoadData must run first, since it creates CurrentMinionInfo, which is registered next.
		LoadData();

		BindingManager bindingManager = BindingManager.Instance;
		bindingManager.AddSource(this, "ChooseMinion");
		bindingManager.AddSource(CurrentMinionInfo, "CurrentMinionInfo");
	}

	void OnDestroy()
	{
		BindingManager bindingManager = BindingManager.Instance;
		if (bindingManager != null) {
			bindingManager.RemoveSource( this );
			bindingManager.RemoveSource( CurrentMinionInfo );
		}
	}

	public void LoadData()
	{
		MinionData minionData = DataManager.Instance.Load<MinionData>("MinionData");

		minionItemList = new ObservableList<MinionItem>();
		minionItemList.AddRange(minionData.minionList);

		CurrentMinionInfo = new MinionInfoViewModel();
		CurrentMinionInfo.EquipCommand = new RelayCommand(EquipMinion);

		foreach (var item in minionItemList) {
			// Local copy so each command selects its own item.
			var currentItem = item;
			item.SelectCommand = new RelayCommand(()=>{ SelectItem(currentItem); } );
		}
		// Select first Item
		SelectItem(minionItemList[0]);
	}

	public void EquipMinion()
	{
		foreach (var item in minionItemList)
		{
			if (item == selectedItem) {
				item.Equipped = true;
			} else {
				item.Equipped = false;
			}
		}

		// Mirrors the selected item's new equip state in the details panel.
		currentMinionInfo.Equipped = selectedItem.Equipped;
	}

	public void SelectItem(MinionItem newItem)
	{
		foreach (var item in minionItemList) {
			if (item == newItem) {
				item.Selected = true;
			} else {
				item.Selected = false;
			}
		}

		// The panel animation fires only when the selection changes, including the first selection
		// from null.
		if (selectedItem != newItem) {
			currentMinionInfo.AnimatePanelEvent.SetTrigger();
		}

		selectedItem = newItem;
		currentMinionInfo.Name = newItem.Name;
		currentMinionInfo.Description = newItem.Description;
		currentMinionInfo.StarNumber = newItem.StarNumber;
		currentMinionInfo.Equipped = newItem.Equipped;
		currentMinionInfo.MinionCategory = newItem.MinionCategory;
	}
}
