/*
 * Gathers game-wide limits, counts and defaults in one static class; all but the refill interval
 * are compile-time constants.
 */
using System;

namespace Gravity.DravoRo
{
    public static class Config
    {
        /// <summary>
        /// Inventory.AddPowerUpItem uses this as its upper clamp, so a power-up count stops at
        /// 9999. Because the value is const, it is copied into callers at compile time, so other
        /// assemblies must be rebuilt after a change.
        /// </summary>
        public const int MaxItemCount = 9999;
        public const int MaxDailyHeartContainerBuyCount = 10;
        public const int MaxHeartCapacity = 99;
        public const int ReviveCostCNY = 2;
        public const int FreeReviveLevel = 3;
        public const int StoryLevelReviveMaxCount = 30000;
        public const int SequenceGachaBoxCount = 10;
        public const int UnlockCrushStoryLevel = 8;
        public const string defaultIcon = "Icon_juese_touxiang_1";     //聯网玩家默认头像
        public const int LadderGroupRankEnd = 49;                        //阶梯挑战最后10名分段数据 排名50名开始 
        public const int MaxMailCapacity = 30;                           //数据库允许插入最大邮箱形容数量
        public const int DefaultHeartBuyCount = 3;                       //默认生命购买次数(每日一次)
        public const int MaxDailyRewardDays = 7;                         //周日礼包邮件(7天后失效)
        public const int MaxEndlessGachabox = 4;                         //最大挑战抽箱次数
        public const int MaxOpenGachaboxAmount = 1;                      //一次使用免费抽箱数量
        public const int EndlessUseHesrt = 30;                         //挑战不使用心开始累计次数
        public const float BackButtonAdsP = 0.5f;                        //排行挑战关卡返回按键弹出广告概率
        public const int MaxClearLevelFailedCount = 5;                   //吃药关卡通关失败最大次数
        /// <summary>
        /// TimeSpan cannot be const in C#, so this is static readonly and is created once when
        /// Config is first used; the interval is six minutes.
        /// </summary>
        public static readonly TimeSpan HeartRefillTime = TimeSpan.FromMinutes(6);
    }
}
