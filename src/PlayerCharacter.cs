/*
 * Holds the signed-in player's state as a bindable singleton, exposing server-sent values from a
 * PlayerMessage plus a few client-only fields under the binding name PlayerInfo. InitInstance must
 * run before any server-backed property is read: it creates the message, subscribes to its change
 * events and hooks the client service's player-data push. Each push is deserialized into that same
 * message object, and the change handlers turn its raw field names into notifications for the
 * derived properties here or into refreshes of the bag's equipped items. ClearInstance reverses
 * the registrations. Static helpers map currencies, fragments, grades and ladder groups to icon or
 * text keys.
 */
using UnityEngine;
using System;
using Gravity.DataBinding;
using Gravity.DravoRo;
using Lidgren.Network;

	public class PlayerCharacter : BindableObject, IDataModifier
	{
		#region Const

		public const string BindingName = "PlayerInfo";

		#endregion

		#region Field

		/// <summary>
		/// Backing field for RecoveryTimeStr; it is set from outside and is not derived from
		/// playerMsg.
		/// </summary>
		private string recoveryTimeStr;
		private long rank;
		private bool isPopSignInPanel = false;

		private LadderTournamentGroup lastLadderGroup;

		#endregion

		#region Properties

		#region Local

		/// <summary>
		/// These ladder fields, like IsPopSignInPanel and LastLadderGroup, are written directly
		/// with no change notification; only Rank and RecoveryTimeStr in this class go through
		/// SetProperty.
		/// </summary>
		public string ladderRank;

		public long ladderGroupRank;

		public long currentNodeRank;

		public long Rank
		{
			get { return rank; }
			set { SetProperty (ref rank, value, "Rank"); }
		}

		public bool IsPopSignInPanel
		{
			get { return isPopSignInPanel; }
			set { isPopSignInPanel = value; }
		}

		public LadderTournamentGroup LastLadderGroup {
			get { return lastLadderGroup; }
			set { lastLadderGroup = value; }
		}

		public PopupCondition needPopupCondition;
		internal bool disableEndlessgachaboxTipPop = false;
		internal bool autoRestorePurchase = true;
		#endregion

		#region Server

		private ClientService clientService;
		/// <summary>
		/// Null until InitInstance runs; the properties below that read it throw a
		/// NullReferenceException if read earlier.
		/// </summary>
		private PlayerMessage playerMsg;

		public string PlayerName {
			get {
				// An account whose UserID equals its Username is shown as a guest, with a fixed
				// prefix before the name.
				if (playerMsg.UserID == playerMsg.Username) {
					return "游客" + playerMsg.Username;
				}
				else {
					return playerMsg.Username;
				}
			} 
		}

		public string PlayerId {
			get {
				return playerMsg.UserID;
			}
		}

		public string PlayerIcon {
			get {
				// A null or empty icon falls back to the default portrait key.
				if (string.IsNullOrEmpty (playerMsg.UserIcon)) {
					return "Icon_juese_touxiang_1";
				}
				else {
					return playerMsg.UserIcon;
				}
			}
		}

		public LadderTournamentGroup PlayerLadderGroup {
			get {
				return playerMsg.CurrentLadderGroup;
			}
		}

		public string PlayerLadderIcon {
			get {
				// Looks up the display data for the current ladder group in the static game data.
				return GameDataSet.Instance.GetLadderGroupData (PlayerLadderGroup).IconName;
			}
		}

		public string PlayerLadderNumber {
			get {
				// Builds a text key from the tier within the group, e.g. Gold3 maps to 2 and gives
				// "txt_ladder_2".
				return string.Format ("txt_ladder_{0}", ConvertLadderTournamentGroupToNumber (PlayerLadderGroup));
			}
		}

		public string PlayerLadderName {
			get {
				return GameDataSet.Instance.GetLadderGroupData (PlayerLadderGroup).Name;
			}
		}

		public int PlayerLevel {
			get {
				return playerMsg.Level;
			}
		}


		public int Experience {
			get {
				return playerMsg.Experience;
			}
		}

		public int Stamina {
			get {
				return playerMsg.PlayerHeart.Amount;

			}
		}

		public string StaminaString {
			get {

				return string.Format ("{0}/{1}", playerMsg.PlayerHeart.Amount, playerMsg.PlayerHeart.Capacity);
			}
		}

		public bool StartRecoverStamina {
			get {
				// True while hearts are below capacity, e.g. 3 of 5; at 5 of 5 it is false.
				return playerMsg.PlayerHeart.Amount < playerMsg.PlayerHeart.Capacity;
			}
		}

		public string RecoveryTimeStr {
			get{ return recoveryTimeStr;}
			set{ SetProperty (ref recoveryTimeStr, value, "RecoveryTimeStr"); }
		}

		public long Gold {
			get {
				return playerMsg.Gold;

			}
		}

		public long Diamond {
			get {

				return playerMsg.Diamond;
			}
		}

		public long BestScore {
			get {
				// Reads through the singleton, which is this same object because the constructor
				// is private and only Nested creates one.
				return Instance.PlayerMsg.EndlessScore;
			}
		}

		public long LadderScore {
			get {
				return playerMsg.LadderScore;
			}
		}

		public int LevelTicketCount {
			get {
				return playerMsg.LevelTicketCount;
			}
		}

		public int StoryModelLevelChallengeResetCount {
			get {
				return playerMsg.DailyLevelChallengeResetCount;;
			}
		}

		public int VipLevel {
			get {
				return playerMsg.VipLevel;
			}
		}

		public PlayerMessage PlayerMsg {
			get {
				return playerMsg;
			}
		}
		#endregion

		#endregion

		#region Structure

		private PlayerCharacter () { }

		/// <summary>
		/// Lazily created singleton: Nested's field is initialised the first time Instance is read.
		/// </summary>
		public static PlayerCharacter Instance { get { return Nested.instance; } }



		class Nested {

			/// <summary>
			/// An explicit static constructor means the runtime initialises Nested's field only on
			/// first access to Nested, not earlier.
			/// </summary>
			static Nested () { }

			internal static readonly PlayerCharacter instance = new PlayerCharacter ();
		}

		#endregion

		#region Public



		public void InitInstance()
		{
			// Order matters: playerMsg and its change handlers exist before the push event is
			// hooked, so the first pushed data lands in a message whose handlers are already
			// attached.
			clientService = ClientService.Instance;
			playerMsg = new PlayerMessage();
			playerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;
			playerMsg.PlayerHeart.PropertyChanged += OnPlayerHeartPropertyChanged;


			BagManager.Instance.CreateInstance();

			RegisterClientService();

			// GameDataManager may not exist yet; without it this object is simply not registered
			// as a modifier.
			if (GameDataManager.GetInstance () != null) {
				GameDataManager.GetInstance().AddModifier(this);
			}
		}

		public void ClearInstance()
		{
			if (GameDataManager.GetInstance () != null) {
				GameDataManager.GetInstance().RemoveModifier(this);
			}


			BagManager.Instance.ClearInstance();

			UnregisterClientService();

			// Cleared only after unregistering, because UnregisterClientService reads it; a second
			// ClearInstance therefore logs the null error.
			clientService = null;
			
		}

		private void RegisterClientService()
		{
			if (clientService == null)
			{
				// Logs and skips registration instead of throwing; the player then receives no
				// pushed data.
				Debug.LogError("ClientService is null.");
				return;
			}

			clientService.PushPlayerDataEvent += OnPushPlayerDataEvent;
		}

		private void UnregisterClientService()
		{
			if (clientService == null)
			{
				Debug.LogError("ClientService is null.");
				return;
			}

			clientService.PushPlayerDataEvent -= OnPushPlayerDataEvent;
		}
			
		private void OnPushPlayerDataEvent(NetBuffer buffer)
		{
			// Deserializes into the same playerMsg object, so the handlers attached in
			// InitInstance stay attached.
			playerMsg.Deserialize (buffer);
		}

		private void OnPlayerMsgPropertyChanged(object obj, string property)
		{
			// Translates raw message field names into the names the bindings use; names not
			// listed, including FeatureUnlock, cause nothing.
			switch (property)
			{
				case "Gold":
					NotifyPropertyChanged("Gold");
					break;
				case "Diamond":
					NotifyPropertyChanged("Diamond");
					break;
				case "SelectedCharacter":
					BagManager.Instance.UpdateEquipedCharacterItem();
					break;
				case "SecondSelectedCharacter":
					BagManager.Instance.UpdateRelayCharacterItem();
					break;
				// Both pet selections refresh through the same BagManager call.
				case "SecondSelectedPet":
					BagManager.Instance.UpdateEquipedPetItem();
					break;
				case "SelectedPet":
					BagManager.Instance.UpdateEquipedPetItem();
					break;
				case "Username":
					NotifyPropertyChanged("PlayerName");
					break;
				case "UserIcon":
					NotifyPropertyChanged("PlayerIcon");
					break;
				case "CurrentLadderGroup":
					// One ladder group change affects four derived properties, so all four are
					// announced.
					NotifyPropertyChanged("PlayerLadderGroup");
					NotifyPropertyChanged("PlayerLadderIcon");
					NotifyPropertyChanged("PlayerLadderName");
					NotifyPropertyChanged("PlayerLadderNumber");
					break;
				case "FeatureUnlock":
					break;
			}
		}

		private void OnPlayerHeartPropertyChanged(object obj, string property)
		{
			switch (property)
			{
				// Amount and Capacity both feed the same derived values, so a change to either
				// refreshes all four.
				case "Amount":
				case "Capacity":
					NotifyPropertyChanged("StaminaString");
					NotifyPropertyChanged("StartRecoverStamina");
					NotifyPropertyChanged("RecoveryTime");
					NotifyPropertyChanged("Stamina");
				break;
			}
		}



		#region static Utility
		/// <summary>
		/// CNY yields a currency symbol for text display rather than an icon name; unlisted types
		/// fall back to the same default key the fragment mapping uses.
		/// </summary>
		public static string ConvertMoneyTypeToIconName(CurrencyType type)
		{
			switch (type){
				case CurrencyType.Gold:    return "Icon_jinbi";
				case CurrencyType.Diamond: return "Icon_zuanshi";
				case CurrencyType.CNY:     return "￥";
				default: 				   return "bg_t";
			}
		}

		public static string ConvertFragmentTypeToIconName(FragmentType type)
		{
			switch (type) {
				case FragmentType.Metal: return "icon_seal_gold";
				case FragmentType.Wood:  return "icon_seal_wood";
				case FragmentType.Water: return "icon_seal_water";
				case FragmentType.Fire:  return "icon_seal_fire";
				case FragmentType.Soil:  return "icon_seal_soil";
				default:				 return "bg_t";
			}
		}

		public static string GetGradeIconName(WeaponSlot grade)
		{
			// Lower-cases the enum name, e.g. WeaponSlot.SS gives "ICON_class_ss".
			return "ICON_class_" + grade.ToString().ToLower();
		}

		public static string GetItemGradeIconName(WeaponSlot grade)
		{
			// A fixed table, since these keys follow no single case rule (ss2 and s2 against A2,
			// B2, C2); any grade not listed returns an empty string.
			switch (grade) {
			case WeaponSlot.SS:
				return "ICON_class_ss2";
			case WeaponSlot.S:
				return "ICON_class_s2";
			case WeaponSlot.A:
				return "ICON_class_A2";
			case WeaponSlot.B:
				return "ICON_class_B2";
			case WeaponSlot.C:
				return "ICON_class_C2";
			default:
				return string.Empty;
			}
		}
		#endregion



		/// <summary>
		/// Maps the tier suffix 1 to 5 of any ladder group to 0 to 4, e.g. Master4 gives 3;
		/// unlisted groups return 0, the same as tier 1.
		/// </summary>
		public static int ConvertLadderTournamentGroupToNumber(LadderTournamentGroup group){
			switch (group) {
			case LadderTournamentGroup.Bronze1:	
			case LadderTournamentGroup.Silver1:
			case LadderTournamentGroup.Gold1:
			case LadderTournamentGroup.Platinum1:	
			case LadderTournamentGroup.Diamond1:						
			case LadderTournamentGroup.Master1:
				return 0;
			case LadderTournamentGroup.Bronze2:
			case LadderTournamentGroup.Silver2:
			case LadderTournamentGroup.Gold2:
			case LadderTournamentGroup.Platinum2:
			case LadderTournamentGroup.Diamond2:				
			case LadderTournamentGroup.Master2:
				return 1;
			case LadderTournamentGroup.Bronze3:
			case LadderTournamentGroup.Silver3:
			case LadderTournamentGroup.Gold3:
			case LadderTournamentGroup.Platinum3:
			case LadderTournamentGroup.Diamond3:				
			case LadderTournamentGroup.Master3:
				return 2;
			case LadderTournamentGroup.Bronze4:
			case LadderTournamentGroup.Silver4:
			case LadderTournamentGroup.Gold4:
			case LadderTournamentGroup.Platinum4:
			case LadderTournamentGroup.Diamond4:				
			case LadderTournamentGroup.Master4:
				return 3;
			case LadderTournamentGroup.Bronze5:
			case LadderTournamentGroup.Silver5:
			case LadderTournamentGroup.Gold5:
			case LadderTournamentGroup.Platinum5:
			case LadderTournamentGroup.Diamond5:			
			case LadderTournamentGroup.Master5:
				return 4;
			default:
				return 0;
			}
		}

		#endregion

		public void Modify(GameDataSourceModel sourceModel){
		}
	}
