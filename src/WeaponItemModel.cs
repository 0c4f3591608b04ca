/*
 * Binds one weapon for the UI by combining three config tables with the player's server-side
 * WeaponItem record. The tables are looked up in GameDataSet by the weapon's ItemID, and display
 * stats, costs and asset names are derived from the record's Level and StarLevel. The constructor
 * builds a placeholder record at the configured initial level and star level, so unowned weapons
 * still show stats. SetWeaponItemMsg later swaps in the player's record and subscribes to it, and
 * a Level or StarLevel change re-notifies every property and calls GameDataManager.Refresh. Modify
 * adds the weapon's stats into a shared stat model, and CompareTo orders weapon lists.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;

/// <summary>
/// 兵器模型
/// </summary>
public class WeaponItemModel : BindableObject, IDataModifier, IComparable, ICollectionViewItem {
    // 从配置表中读取的兵器数据
    private WeaponItemData nestWeaponItemData;
    // 从配置表中读取的兵器升级数据
    private WeaponItemUpgradeData nestWeaponUpgradeItemData;
    // 从配置表中读取的兵器进化数据
    private WeaponEvolveUpgradeData nestWeaponEvolveItemData;
    // 服务器数据
    private WeaponItem nestWeaponItemMsg;
    private bool showRedPoint;

    /// <summary>
    /// Fills the placeholder record from the config so Level and StarLevel read the initial values.
    /// This code does not set the record's ItemID, which is what IsOwnItem reads.
    /// </summary>
    public WeaponItemModel(WeaponItemData weaponItemData) {
        nestWeaponItemData = weaponItemData;
        nestWeaponItemMsg = new WeaponItem();
        nestWeaponItemMsg.StarLevel = weaponItemData.InitStarLevel;
        nestWeaponItemMsg.Level = weaponItemData.InitLevel;

        // InitData needs nestWeaponItemData already assigned, because it reads that object's
        // ItemID to load all three tables.
        InitData();
    }

    /// <summary>
    /// 兵器配置
    /// </summary>
    public WeaponItemData NestWeaponItemData {
        get { return nestWeaponItemData; }
    }

    /// <summary>
    /// 兵器升级配置
    /// </summary>
    public WeaponItemUpgradeData NestWeaponUpgradeItemData {
        get { return nestWeaponUpgradeItemData; }
    }

    /// <summary>
    /// 兵器进化配置
    /// </summary>
    public WeaponEvolveUpgradeData NestWeaponEvolveItemData {
        get { return nestWeaponEvolveItemData; }
    }

    /// <summary>
    /// 玩家兵器数据
    /// </summary>
    public WeaponItem NestWeaponItemMsg {
        get { return nestWeaponItemMsg; }
    }

    public CharacterEnum CharacterItemEnum {
        get { return nestWeaponItemData.CharacterItem; }
    }

    /// <summary>
    /// 是否显示红色小圆点
    /// </summary>
    public bool ShowRedPoint {
        get { return showRedPoint; }
        set { SetProperty(ref showRedPoint, value); }
    }

    public bool IsNew {
        get { return nestWeaponItemMsg.IsNew; }
    }

    public int Level {
        get { return nestWeaponItemMsg.Level; }
    }

    public int MaxLevel {
        get { return nestWeaponUpgradeItemData.MaxLevel; }
    }

    /// <summary>
    /// This is an exact integer match against the upgrade table's MaxLevel.
    /// </summary>
    public bool IsMaxLevel {
        get { return this.Level == this.MaxLevel; }
    }

    public int InitLevel {
        get { return nestWeaponItemData.InitLevel; }
    }

    /// <summary>
    /// A CharacterItem other than None marks the weapon as exclusive; CompareTo uses the same test
    /// when ordering.
    /// </summary>
    public bool IsExclusive {
        get { return nestWeaponItemData.CharacterItem != CharacterEnum.None; }
    }

    public string ExclusiveRoleIconName {
        get { return nestWeaponItemData.RoleIconName; }
    }

    /// <summary>
    /// 兵器等级攻击
    /// </summary>
    public float Attack {
        // Attack is read from the upgrade table's column at the current Level, not computed here.
        get { return nestWeaponUpgradeItemData.Attack.GetValue(Level); }
    }

    /// <summary>
    /// 兵器攻击上限
    /// </summary>
    public float MaxAttack {
        get { return nestWeaponUpgradeItemData.MaxAttack; }
    }

    public bool IsAttackMax {
        // Any value within 0.001 of MaxAttack counts as maxed, so float rounding in the table does
        // not defeat the check.
        get { return MathUtility.Approximately(Attack, MaxAttack, 0.001f); }
    }

    /// <summary>
    /// 下一级攻击
    /// </summary>
    public float NextAttack {
        // Once attack is maxed, the next-level value repeats the current one instead of reading
        // Level + 1. For example, at level 10 with Attack equal to MaxAttack, NextAttack returns
        // the level-10 value.
        get {
            int nextLevel = Level + 1;
            if (this.IsAttackMax) {
                return nestWeaponUpgradeItemData.Attack.GetValue(Level);
            }
            else {
                return nestWeaponUpgradeItemData.Attack.GetValue(nextLevel);
            }
        }
    }

    /// <summary>
    /// 兵器攻速
    /// </summary>
    public float AttackSpeed {
        get { return nestWeaponUpgradeItemData.AttackSpeed.GetValue(Level); }
    }

    /// <summary>
    /// 兵器攻速达到最大值时候的速度
    /// </summary>
    public int MaxAttackSpeed {
        get { return nestWeaponUpgradeItemData.MaxAttackSpeed; }
    }

    public bool IsAttackSpeedMax {
        // MaxAttackSpeed is an int and is widened to float for the same 0.001 tolerance test that
        // IsAttackMax uses.
        get { return MathUtility.Approximately(AttackSpeed, MaxAttackSpeed, 0.001f); }
    }

    /// <summary>
    /// 下一级攻击速度
    /// </summary>
    public float NextAttackSpeed {
        // Mirrors NextAttack: a maxed speed repeats the current level's value.
        get {
            int nextLevel = Level + 1;
            if (this.IsAttackSpeedMax) {
                return nestWeaponUpgradeItemData.AttackSpeed.GetValue(Level);
            }
            else {
                return nestWeaponUpgradeItemData.AttackSpeed.GetValue(nextLevel);
            }
        }
    }

    /// <summary>
    /// 武器名称
    /// </summary>
    public string WeaponName {
        get { return nestWeaponItemData.Name; }
    }
    /// <summary>
    /// 武器的图标
    /// </summary>
    public string IconName {
        get { return nestWeaponItemData.IconName; }
    }

    /// <summary>
    /// 武器品级对应的底框
    /// </summary>
    public string GradeImageName {
        get { return PlayerCharacter.GetGradeIconName(nestWeaponItemData.Grade); }
    }

    /// <summary>
    /// 兵器等级攻击赋予的战斗力
    /// </summary>
    public int FightingCapacity {
        // This is the per-level combat power from the upgrade table; EvolveFightingCapacity
        // supplies the star-level part separately.
        get { return this.nestWeaponUpgradeItemData.FightingCapacity.GetValue(this.Level); }
    }

    /// <summary>
    /// 武器ID
    /// </summary>
    public string ItemID {
        get { return nestWeaponItemData.ItemID; }
    }

    public ItemType ItemType {
        get { return nestWeaponItemData.ItemType; }
    }

    /// <summary>
    /// 玩家是否拥有该武器
    /// </summary>
    public bool IsOwnItem {
        // Ownership is decided only by the server record having a non-empty ItemID.
        get { return !string.IsNullOrEmpty(nestWeaponItemMsg.ItemID); }
    }

    /// <summary>
    /// 兵器模型体内图片资源
    /// </summary>
    public string AssetName {
        get {
            // AssetData is zero-based while star levels are read from 1, so star 1 reads index 0;
            // star 0 is clamped to index 0 as well.
            int starlv = Math.Max(0, this.StarLevel - 1);
            return nestWeaponEvolveItemData.AssetData[starlv];
        }
    }

    /// <summary>
    /// 购买兵器的花费货币数量
    /// </summary>
    public int BuyWeaponCost {
        get {
            // Only the first payment option is used for the buy price, and BuyWeaponCurrencyIcon
            // reads the same entry, so the price and the icon stay paired.
            int cost = nestWeaponItemData.Payments[0].Price;
            return cost;
        }
    }

    /// <summary>
    /// 购买兵器消耗的货币图标
    /// </summary>
    public string BuyWeaponCurrencyIcon {
        get {
            CurrencyType buyWeaponCurrencyType = nestWeaponItemData.Payments[0].Currency;
            return PlayerCharacter.ConvertMoneyTypeToIconName(buyWeaponCurrencyType);
        }
    }

    /// <summary>
    /// 武器升级消耗的货币种类
    /// </summary>
    public CurrencyType UpgradeCostType {
        // The upgrade cost is taken from the currency column at the current Level, so at level 3
        // the shown cost is the column's level-3 entry.
        get { return this.NestWeaponUpgradeItemData.CurrencyColumn.GetValue(this.Level).Currency; }
    }

    /// <summary>
    /// 武器升级消耗的货币图标
    /// </summary>
    public string UpgradeCostIconName {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(this.UpgradeCostType); }
    }

    /// <summary>
    /// 武器升级消耗的货币数量
    /// </summary>
    public int UpgradeCostPrice {
        // Reads the same column entry as UpgradeCostType, so the price and the currency always
        // match.
        get { return NestWeaponUpgradeItemData.CurrencyColumn.GetValue(this.Level).Price; }
    }

    /// <summary>
    /// 武器达到升级上限消耗的货币种类
    /// </summary>
    public CurrencyType FinalUpgradeCostType {
        // Final upgrade costs come from one fixed payment on the table rather than from a
        // per-level column.
        get { return NestWeaponUpgradeItemData.FinalUpgradePayment.Currency; }
    }

    /// <summary>
    /// 武器达到升级上限消耗的货币图标
    /// </summary>
    public string FinalUpgradeCostIconName {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(this.FinalUpgradeCostType); }
    }

    /// <summary>
    /// 武器达到升级上限消耗的货币数量
    /// </summary>
    public int FinalUpgradeCostPrice {
        get { return NestWeaponUpgradeItemData.FinalUpgradePayment.Price; }
    }

    /// <summary>
    /// 武器当前阶级
    /// </summary>
    public int StarLevel {
        get { return nestWeaponItemMsg.StarLevel; }
    }

    /// <summary>
    /// 武器下一个阶级
    /// </summary>
    public int NextStarLevel {
        // Capped at MaxStarLevel, so at the top star NextStarLevel equals StarLevel and every
        // next-star value repeats the current one.
        get { return Math.Min(nestWeaponItemMsg.StarLevel + 1, MaxStarLevel); }
    }

    /// <summary>
    /// 武器阶级上限
    /// </summary>
    public int MaxStarLevel {
        get { return nestWeaponEvolveItemData.MaxStarLevel; }
    }

    /// <summary>
    /// 初始阶级
    /// </summary>
    public int InitStarLevel {
        get { return nestWeaponItemData.InitStarLevel; }
    }

    /// <summary>
    /// 武器是否阶级最高
    /// </summary>
    public bool IsMaxStarLevel {
        get { return this.StarLevel == this.MaxStarLevel; }
    }

    /// <summary>
    /// 进化解锁所需的角色等级
    /// </summary>
    public int UnlockEvolveLevel {
        get { return this.nestWeaponItemData.UnlockEvoleLevel; }
    }

    /// <summary>
    /// 进阶消耗的货币种类
    /// </summary>
    public CurrencyType EvolveCurrencyCostType {
        get {
            // Evolve costs are indexed from the weapon's initial star level: a weapon that starts
            // at 2 stars and is now at 3 reads CostColumn[1]. The table holds an entry up to
            // MaxStarLevel.
            int currentlv = this.StarLevel - this.InitStarLevel;
            return NestWeaponEvolveItemData.CostColumn[currentlv].Currency;
        }
    }

    /// <summary>
    /// 进阶消耗的货币图标
    /// </summary>
    public string CostEvolveIconName {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(this.EvolveCurrencyCostType); }
    }

    /// <summary>
    /// 进阶消耗的货币数量
    /// </summary>
    public int EvolveCurrencyCostPrice {
        get {
            // Uses the same offset index as EvolveCurrencyCostType, so the currency and the price
            // refer to one CostColumn entry.
            int currentlv = this.StarLevel - this.InitStarLevel;
            return NestWeaponEvolveItemData.CostColumn[currentlv].Price;
        }
    }

    /// <summary>
    /// 进阶消耗的卡牌碎片
    /// </summary>
    public WeaponEvolveCosts EvolveCostFragments {
        get {
            // Fragment costs use that same offset index, but read a separate column.
            int currentlv = this.StarLevel - this.InitStarLevel;
            return NestWeaponEvolveItemData.CostFramentColumn[currentlv];
        }
    }

    /// <summary>
    /// 兵器进阶到上限所需的消耗
    /// </summary>
    public CurrencyType FinalEvolveCostType {
        get { return NestWeaponEvolveItemData.FinalEvolvePayment.Currency; }
    }

    /// <summary>
    /// 兵器进阶到上限所需的消耗图标
    /// </summary>
    public string FinalEvolveCostIconName {
        get { return PlayerCharacter.ConvertMoneyTypeToIconName(this.FinalEvolveCostType); }
    }

    /// <summary>
    /// 兵器进阶到上限所需的消耗数量
    /// </summary>
    public int FinalEvolveCostPrice {
        get { return NestWeaponEvolveItemData.FinalEvolvePayment.Price; }
    }

    /// <summary>
    /// 兵器进阶特效技能图标
    /// </summary>
    public string AttackIconName {
        get {
            // Uses the same zero-based index as AssetName: star 2 reads AttackIDs[1], and that
            // attack's record is then fetched from GameDataSet.
            int starlv = Math.Max(0, this.StarLevel - 1);
            string attackid = nestWeaponEvolveItemData.AttackIDs[starlv];
            AttackData attackdata = GameDataSet.Instance.GetAttackData(attackid);
            return attackdata.IconName;
        }
    }

    /// <summary>
    /// 兵器进阶特效技能名称
    /// </summary>
    public string AttackName {
        get {
            int starlv = Math.Max(0, this.StarLevel - 1);
            string attackid = nestWeaponEvolveItemData.AttackIDs[starlv];
            AttackData attackdata = GameDataSet.Instance.GetAttackData(attackid);
            return attackdata.Title;
        }
    }

    /// <summary>
    /// 兵器进阶特效技能描述
    /// </summary>
    public string AttackDesc {
        get {
            int starlv = Math.Max(0, this.StarLevel - 1);
            string attackid = nestWeaponEvolveItemData.AttackIDs[starlv];
            AttackData attackdata = GameDataSet.Instance.GetAttackData(attackid);
            return attackdata.Description;
        }
    }

    /// <summary>
    /// 下一阶模型资源名称
    /// </summary>
    public string NextAssetName {
        get {
            // Using StarLevel itself as a zero-based index picks the entry one past the current
            // one. The clamp to MaxStarLevel - 1 makes the top star reuse its own entry: with
            // MaxStarLevel 4, star 2 reads [2] and star 4 reads [3].
            int zeroBaseIndex = UnityEngine.Mathf.Clamp(this.StarLevel, 0, this.nestWeaponEvolveItemData.MaxStarLevel - 1);
            return nestWeaponEvolveItemData.AssetData[zeroBaseIndex];
        }
    }

    /// <summary>
    /// 武器下一个特效技能名称
    /// </summary>
    public string NextAttackName {
        get {
            // Uses the same next-entry index as NextAssetName, but it is bounded only from above.
            int index = Math.Min(nestWeaponEvolveItemData.MaxStarLevel - 1, this.StarLevel);
            string attackid = nestWeaponEvolveItemData.AttackIDs[index];
            AttackData attackdata = GameDataSet.Instance.GetAttackData(attackid);
            return attackdata.Title;
        }
    }

    /// <summary>
    /// 武器下一个特效技能描述
    /// </summary>
    public string NextAttackDesc {
        get {
            int index = Math.Min(nestWeaponEvolveItemData.MaxStarLevel - 1, this.StarLevel);
            string attackid = nestWeaponEvolveItemData.AttackIDs[index];
            AttackData attackdata = GameDataSet.Instance.GetAttackData(attackid);
            return attackdata.Description;
        }
    }

    public bool IsLock {
        // Locked simply means not owned; no level or character check is involved.
        get { return !this.IsOwnItem; }
    }

    public bool IsDoubleHand {
        get { return this.nestWeaponItemData.IsDoubleHand; }
    }

    /// <summary>
    /// 武器品级对应的道具底框
    /// </summary>
    public string GradeItemImageName {
        get { return PlayerCharacter.GetItemGradeIconName(nestWeaponItemData.Grade); }
    }

    /// <summary>
    /// 兵器进化攻击加成
    /// </summary>
    public float EvolveAttack {
        // Unlike the asset and attack arrays, the evolve attack column is keyed by StarLevel
        // directly, with no minus one.
        get { return nestWeaponEvolveItemData.Attack.GetValue(this.StarLevel); }
    }

    /// <summary>
    /// 兵器下一阶进化攻击加成
    /// </summary>
    public float NextEvolveAttack {
        // At the top star this equals EvolveAttack, because NextStarLevel is capped.
        get { return nestWeaponEvolveItemData.Attack.GetValue(this.NextStarLevel); }
    }


    public string EvolveGrade {
        // Star levels outside 1 to 4 produce an empty label from ArabToChinese.
        get { return ArabToChinese(this.StarLevel); }
    }

    public string NextEvolveGrade {
        get { return ArabToChinese(this.NextStarLevel); }
    }

    /// <summary>
    /// 进化攻击达到最大值
    /// </summary>
    public float MaxEvolveAttack {
        get { return nestWeaponEvolveItemData.MaxAttack; }
    }

    /// <summary>
    /// 进化攻击是否满了
    /// </summary>
    public bool IsMaxEvolveAttack {
        // Uses the same 0.001 tolerance as the other max checks.
        get { return MathUtility.Approximately(this.EvolveAttack, this.nestWeaponEvolveItemData.MaxAttack, 0.001f); }
    }

    /// <summary>
    /// 兵器进化等级攻击赋予的战斗力
    /// </summary>
    public int EvolveFightingCapacity {
        get { return this.nestWeaponEvolveItemData.FightingCapacity.GetValue(this.StarLevel); }
    }

    /// <summary>
    /// 兵器进化等级攻击赋予的最大战斗力
    /// </summary>
    public int EvolveMaxCapacity {
        get { return this.nestWeaponEvolveItemData.MaxFightingCapacity; }
    }

    private ICommand selectCommand;
    public ICommand SelectCommand {
        get { return selectCommand; }
        set { SetProperty(ref selectCommand, value); }
    }

    public int Index { get; set; }

    private bool isSelect;
    public bool IsSelect {
        get { return isSelect; }
        set {
            SetProperty(ref isSelect, value);
        }
    }

    private bool isEquiped;

    public bool IsEquiped {
        get { return isEquiped; }
        set { SetProperty(ref isEquiped, value); }
    }

    /// <summary>
    /// 客户端数据初始化
    /// </summary>
    private void InitData() {
        GameDataSet gameDataSet = GameDataSet.Instance;
        // The config object passed to the constructor is replaced by GameDataSet's copy for its
        // ItemID, and the two lookups after it key off that refreshed object.
        this.nestWeaponItemData = gameDataSet.GetWeaponItemData(this.nestWeaponItemData.ItemID);
        this.nestWeaponUpgradeItemData = gameDataSet.GetWeaponItemUpgradeData(this.nestWeaponItemData.ItemID);
        this.nestWeaponEvolveItemData = gameDataSet.GetWeaponEvolveUpgradeData(this.nestWeaponItemData.ItemID);
        // Only these two properties are announced here; SetWeaponItemMsg follows up with a
        // notification for all properties.
        NotifyPropertyChanged("StarLevel");
        NotifyPropertyChanged("EvolveCostFragments");
    }


    /// <summary>
    /// 设置玩家已拥有的兵器对象信息
    /// </summary>
    public void SetWeaponItemMsg(WeaponItem msg) {
        nestWeaponItemMsg = msg;
        InitData();
        NotifyPropertyChanged("IsNew");

        //注册服务器武器对象属性变化事件
        nestWeaponItemMsg.PropertyChanged += nestWeaponItemMsg_PropertyChanged;

        // The subscription comes first, so later changes to the new record reach
        // nestWeaponItemMsg_PropertyChanged; the full notification then redraws every bound
        // property for the new record.
        NotifyAllPropertiesChanged();
    }

    public bool IsEvolveUnlocked(CharacterItemModel character) {
        bool isHaveWeapon = IsOwnItem;
        // Both conditions must hold: the weapon is owned and the given character's Level reaches
        // the configured unlock level. For example, an unlock level of 10 needs a character at
        // level 10 or higher.
        bool isCharacterLevelFit = character.Level >= this.nestWeaponItemData.UnlockEvoleLevel;
        return isHaveWeapon && isCharacterLevelFit;
    }

    /// <summary>
    /// 服务器端兵器对象属性发生变化，客户端接到通知
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="propertyName"></param>
    private void nestWeaponItemMsg_PropertyChanged(object sender, string propertyName) {
        // A level change alters attack, speed, costs and combat power, so every property is
        // re-announced and GameDataManager.Refresh is called.
        if (propertyName == "Level") {
            //若服务器武器升级，则客户端武器相关属性都要通知给UI重新设置
            NotifyAllPropertiesChanged();
            GameDataManager.GetInstance().Refresh();
        }

        //若服务器武器进化，则客户端武器相关属性都要通知给UI重新设置
        if (propertyName == "StarLevel") {
            // A star change affects evolve stats, assets, attack names and evolve costs, so it
            // gets the same full handling as a level change.
            NotifyAllPropertiesChanged();
            GameDataManager.GetInstance().Refresh();
        }


        //武器是否是新武器
        else if (propertyName == "IsNew") {
            // Only IsNew depends on this field, so a single notification is enough.
            NotifyPropertyChanged("IsNew");
        }
    }

    /// <summary>
    /// 转换为汉字
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    static string ArabToChinese(int value) {
        if (value == 1) {
            return "一阶";
        }
        else if (value == 2) {
            return "二阶";
        }
        else if (value == 3) {
            return "三阶";
        }
        else if (value == 4) {
            return "四阶";
        }
        return string.Empty;
    }

    public void Modify(GameDataSourceModel sourceModel) {
        //计算武器攻击力
        float value = sourceModel.GetFloatParameter(ModifyDataType.AttackPoint);
        // Adds to whatever the model already holds, so several modifiers accumulate: a base of 100
        // with Attack 20 and EvolveAttack 5 becomes 125.
        sourceModel.SetFloatParameter(value + this.Attack + this.EvolveAttack, ModifyDataType.AttackPoint);

        //计算武器攻速
        value = sourceModel.GetFloatParameter(ModifyDataType.AttackSpeed);
        // Speed gets only the level-based value; there is no evolve term for speed.
        sourceModel.SetFloatParameter(value + this.AttackSpeed, ModifyDataType.AttackSpeed);
    }

    /// <summary>
    /// 兵器的排序规则：1.已经拥有的武器优先级高于未拥有的武器
    ///                                   2.专属武器优先级高于非专属武器
    ///                                   3.品级高的武器优先
    /// </summary>
    public int CompareTo(object obj) {
        try {
            WeaponItemModel other = obj as WeaponItemModel;
            // Negative sorts first: owned beats unowned, then exclusive beats non-exclusive, then
            // higher Grade wins; anything else is a tie.
            if (IsOwnItem && !other.IsOwnItem) { return -1; }
            if (!IsOwnItem && other.IsOwnItem) { return 1; }
            if (nestWeaponItemData.CharacterItem != CharacterEnum.None && other.nestWeaponItemData.CharacterItem == CharacterEnum.None) {
                return -1;
            }
            if (nestWeaponItemData.CharacterItem == CharacterEnum.None && other.nestWeaponItemData.CharacterItem != CharacterEnum.None) {
                return 1;
            }

            // Grade is compared in reverse so higher grades come first: grade 3 against grade 1
            // returns -1.
            if (this.nestWeaponItemData.Grade < other.nestWeaponItemData.Grade) {
                return 1;
            }
            if (this.nestWeaponItemData.Grade > other.nestWeaponItemData.Grade) {
                return -1;
            }

            return 0;
        } catch (Exception e) {
            // Any failure, such as other being null when obj is not a WeaponItemModel, is rethrown
            // as a plain Exception that keeps only the message.
            throw new Exception(e.Message);
        }
    }
}
