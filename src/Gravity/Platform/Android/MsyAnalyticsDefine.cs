/*
 * Holds Chinese text labels as string constants, grouped by name prefix into charge-request,
 * purchase and reward entries plus a paymentType value.
 */
namespace Gravity.Platform.Android
{
    public class MsyAnalyticsDefine
    {
        /// <summary>
        /// Because these are const, their values are copied into any compiled code that uses them.
        /// Changing one means rebuilding every assembly that references it.
        /// </summary>
        public const string OnChargeRequstForCharacterUpgradeCommon = "一键满级（普通品质明星）";
        public const string OnChargeRequstForCharacterUpgradeUncommon = "一键满级（高品质明星）";
        public const string OnChargeRequstForWeaponUpgradeCommon = "一键满级（普通品质武器）";
        public const string OnChargeRequstForWeaponUpgradeUncommon = "一键满级（高品质武器）";
        public const string OnChargeRequstForPetUpgradeCommon = "一键满级（普通品质宠物）";
        public const string OnChargeRequstForPetUpgradeUncommon = "一键满级（高品质宠物）";
        public const string OnPurchaseForDaimondGachabox = "钻石宝藏";
        public const string OnPurchaseForGachabox = "海神宝藏";
        public const string OnPurchaseForQuestion = "女神的考验";
        public const string OnPurchaseForRevive = "复活";
        /// <summary>
        /// The OnRewardFor entries form their own group of labels, separate from the purchase and
        /// charge-request entries above.
        /// </summary>
        public const string OnRewardForMail = "邮件";
        public const string OnRewardForAchievementMission = "成就任务";
        public const string OnRewardForDailyActivityMission = "每日任务宝箱";
        public const string OnRewardForAchievementActivityMission = "成就任务宝箱";
        public const string OnRewardForDailyReward = "每日签到";
        public const string OnRewardForPaymentReward = "元充值回馈";
        /// <summary>
        /// This constant is lowercase, unlike the others, and callers must spell it that way.
        /// </summary>
        public const string paymentType = "移动";
    }
}
