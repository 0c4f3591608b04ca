/*
 * Holds the player profile in two kinds of storage: plain auto-properties kept only on the object,
 * and properties backed by a PlayerMessage, which is what GetMessageBuffer serialises.
 * Message-backed setters pass the old value, the new value, an assigner and a PlayerProperty index
 * to SetProperty. Heart data sits in a separate PlayerHeart object whose message is attached to
 * the player message the first time a buffer is built. PlayerHeart follows the same message-backed
 * pattern for heart amount and capacity.
 */
using Lidgren.Network;
using System;

namespace Gravity.DravoRo
{
    public class Player : MarkableObject
    {
        /// <summary>
        /// These auto-properties, through LevelTutorialState, are kept only on the object and are
        /// never written into the message, so GetMessageBuffer does not serialise them; Heart
        /// reaches the message only through AssembleMessage.
        /// </summary>
        public int SpecialNormalPetCounter { get; set; }
        public DateTime FreeNormalPetDateTime { get; set; }
        public int SpecialAdvancePetCounter { get; set; }
        public DateTime FreeAdvancePetDateTime { get; set; }
        public DateTime LastLogin { get; set; }

        public int TutorialState { get; set; }

        public bool OpenTutorialPetGachabox { get; set; }
        public bool OpenTutorialNormalGachabox { get; set; }

        /// <summary>
        /// The constructor creates Heart, so AssembleMessage can read Heart.Message without a null
        /// check; replacing Heart after the first buffer is built does not re-attach its message.
        /// </summary>
        public PlayerHeart Heart { get; set; }   //生命

        public long PlayerRank { get; set; }
        public PlayerLoginState LoginState { get; set; }   //玩家登陆状态
        public uint TriggerTutorialState { get; set; }     //触发型新手指引进度
        public uint PaymentAmount { get; set; }            //付款总额
        public QuestionGroup LastGroup { get; set; }
        public int LevelTutorialState { get; set; }   //副本新手指引
        /// <summary>
        /// This is the backing store for every property in the PlayerMessage region, and
        /// GetMessageBuffer serialises it.
        /// </summary>
        private PlayerMessage message;
        /// <summary>
        /// The flag is false until AssembleMessage runs and then stays true for the object's
        /// lifetime, so assembly happens at most once.
        /// </summary>
        private bool messageAssembled;
        
        /// <summary>
        /// Both the message and Heart are created here, before any property or buffer call can
        /// touch them.
        /// </summary>
        public Player() {
            message = new PlayerMessage();
            Heart = new PlayerHeart();
        }

        /// <summary>
        /// Sets the flag first, then writes the heart message straight into the player message,
        /// bypassing the PlayerHeart property setter and therefore SetProperty.
        /// </summary>
        private void AssembleMessage() {
            
            messageAssembled = true;
            message.PlayerHeart = Heart.Message;
        }

        /// <summary>
        /// Example: the first call attaches the heart message and serialises; a second call skips
        /// assembly and serialises the same message into a new buffer from
        /// NetworkCore.Instance.Client, which must exist.
        /// </summary>
        public NetBuffer GetMessageBuffer()
        {
            if (!messageAssembled)
            {
                AssembleMessage();
            }
            var msg = NetworkCore.Instance.Client.CreateMessage();
            message.Serialize(msg);
            return msg;
        }

        #region PlayerMessage
        /// <summary>
        /// Reads come straight from the message with no default or validation, and every setter
        /// below follows this same SetProperty pattern.
        /// </summary>
        public string UserID
        {
            get { return message.UserID; }
            set { SetProperty(message.UserID, value, x => message.UserID = x, (int)PlayerProperty.UserID); }
        }

        public string Username
        {
            get { return message.Username; }
            set { SetProperty(message.Username, value, x => message.Username = x, (int)PlayerProperty.Username); }
        }

        public string UserIcon
        {
            get { return message.UserIcon; }
            set { SetProperty(message.UserIcon, value, x => message.UserIcon = x, (int)PlayerProperty.UserIcon); }
        }

        /// <summary>
        /// Gold and Diamond are long and unbounded here; no range check happens before SetProperty.
        /// </summary>
        public long Gold
        {
            get { return message.Gold; }
            set { SetProperty(message.Gold, value, x => message.Gold = x, (int)PlayerProperty.Gold); }
        }

        public long Diamond
        {
            get { return message.Diamond; }
            set { SetProperty(message.Diamond, value, x => message.Diamond = x, (int)PlayerProperty.Diamond); }
        }

        public string SelectedCharacter
        {
            get { return message.SelectedCharacter; }
            set { SetProperty(message.SelectedCharacter, value, x => message.SelectedCharacter = x, (int)PlayerProperty.SelectedCharacter); }
        }

        public string SelectedPet
        {
            get { return message.SelectedPet; }
            set { SetProperty(message.SelectedPet, value, x => message.SelectedPet = x, (int)PlayerProperty.SelectedPet); }
        }

        public string SecondSelectedPet
        {
            get { return message.SecondSelectedPet; }
            set { SetProperty(message.SecondSelectedPet, value, x => message.SecondSelectedPet = x, (int)PlayerProperty.SecondSelectedPet); }
        }

        public string SecondSelectedCharacter
        {
            get { return message.SecondSelectedCharacter; }
            set { SetProperty(message.SecondSelectedCharacter, value, x => message.SecondSelectedCharacter = x, (int)PlayerProperty.SecondSelectedCharacter); }
        }

        public int Experience
        {
            get { return message.Experience; }
            set { SetProperty(message.Experience, value, x => message.Experience = x, (int)PlayerProperty.Experience); }
        }

        public int Level
        {
            get { return message.Level; }
            set { SetProperty(message.Level, value, x => message.Level = x, (int)PlayerProperty.Level); }
        }

        public int ActivityValue
        {
            get { return message.ActivityValue; }
            set { SetProperty(message.ActivityValue, value, x => message.ActivityValue = x, (int)PlayerProperty.ActivityValue); }
        }

        public int AchievementValue
        {
            get { return message.AchievementValue; }
            set { SetProperty(message.AchievementValue, value, x => message.AchievementValue = x, (int)PlayerProperty.AchievementValue); }
        }

        public DateTime LastSignTime
        {
            get { return message.LastSignTime; }
            set { SetProperty(message.LastSignTime, value, x => message.LastSignTime = x, (int)PlayerProperty.LastSignTime); }
        }

        public int SignDays
        {
            get { return message.SignDays; }
            set { SetProperty(message.SignDays, value, x => message.SignDays = x, (int)PlayerProperty.SignDays); }
        }

        public DailyRewardType SignStage
        {
            get { return message.SignStage; }
            set { SetProperty(message.SignStage, value, x => message.SignStage = x, (int)PlayerProperty.SignStage); }
        }

        public int VipLevel
        {
            get { return message.VipLevel; }
            set { SetProperty(message.VipLevel, value, x => message.VipLevel = x, (int)PlayerProperty.VipLevel); }
        }
        // 副本挑战次数
        public int LevelTicketCount
        {
            get { return message.LevelTicketCount; }
            set { SetProperty(message.LevelTicketCount, value, x => message.LevelTicketCount = x, (int)PlayerProperty.LevelTicketCount); }
        }

        // 副本挑战卷购买数量
        public int LevelChallengeResetMax
        {
            get { return message.LevelChallengeResetMax; }
            set { SetProperty(message.LevelChallengeResetMax, value, x => message.LevelChallengeResetMax = x, (int)PlayerProperty.LevelChallengeResetMax); }
        }
        
        // 副本挑战券购买每日购买上限
        public int DailyLevelChallengeResetCount
        {
            get { return message.DailyLevelChallengeResetCount; }
            set { SetProperty(message.DailyLevelChallengeResetCount, value, x => message.DailyLevelChallengeResetCount = x, (int)PlayerProperty.DailyLevelChallengeResetCount); }
        }

        // 功能解锁
        public FeatureUnlockFlag FeatureUnlock
        {
            get { return message.FeatureUnlock; }
            set { SetProperty(message.FeatureUnlock, value, x => message.FeatureUnlock = x, (int)PlayerProperty.FeatureUnlock); }
        }

        public long EndlessScore
        {
            get { return message.EndlessScore; }
            set { SetProperty(message.EndlessScore, value, x => message.EndlessScore = x, (int)PlayerProperty.EndlessScore); }
        }

        public LadderTournamentGroup CurrentLadderGroup
        {
            get { return message.CurrentLadderGroup; }
            set { SetProperty(message.CurrentLadderGroup, value, x => message.CurrentLadderGroup = x, (int)PlayerProperty.CurrentLadderGroup); }
        }

        public long LadderScore
        {
            get { return message.LadderScore; }
            set { SetProperty(message.LadderScore, value, x => message.LadderScore = x, (int)PlayerProperty.LadderScore); }
        }

        public int GeneralUpgradeLevel
        {
            get { return message.GeneralUpgradeLevel; }
            set { SetProperty(message.GeneralUpgradeLevel, value, x => message.GeneralUpgradeLevel = x, (int)PlayerProperty.GeneralUpgradeLevel); }
        }

        public PaymentStateMessage PaymentState
        {
            get { return message.PaymentState; }
            set { SetProperty(message.PaymentState, value, x => message.PaymentState = x, (int)PlayerProperty.PaymentState); }
        }
        
        /// <summary>
        /// If this is set before the first GetMessageBuffer call, AssembleMessage then overwrites
        /// it with Heart.Message; if it is set afterwards, the new value stays.
        /// </summary>
        public PlayerHeartMessage PlayerHeart
        {
            get { return message.PlayerHeart; }
            set { SetProperty(message.PlayerHeart, value, x => message.PlayerHeart = x, (int)PlayerProperty.PlayerHeart); }
        }


        public int CacheLevelID
        {
            get { return message.CacheLevelID; }
            set { SetProperty(message.CacheLevelID, value, x => message.CacheLevelID = x, (int)PlayerProperty.CacheLevelID); }
        }


        #endregion
    }

    /// <summary>
    /// Wraps a PlayerHeartMessage for heart amount and capacity, using the same SetProperty pattern
    /// as Player; Player links this message into its own when it builds a buffer.
    /// </summary>
    public class PlayerHeart : MarkableObject
    {
        private PlayerHeartMessage message;
        /// <summary>
        /// This public field is not stored in the message, and SetProperty does not see changes to
        /// it.
        /// </summary>
        public DateTime RefillStartTime;
        public PlayerHeart()
        {
            message = new PlayerHeartMessage();
        }

        #region Serializer and Deserializer
        /// <summary>
        /// Being internal, this lets only code in this assembly, such as Player.AssembleMessage,
        /// reach the raw message; with no setter, the instance created in the constructor stays in
        /// place.
        /// </summary>
        internal PlayerHeartMessage Message
        {
            get
            {
                return this.message;
            }
        }
        #endregion

        public int Amount
        {
            get { return message.Amount; }
            // No clamp is applied here, so this class does not enforce Config.MaxHeartCapacity or
            // a floor of zero on Amount or Capacity.
            set { SetProperty(message.Amount, value, x => message.Amount = x, (int)PlayerHeartProperty.HeartAmount); }
        }

        public int Capacity
        {
            get { return message.Capacity; }
            set { SetProperty(message.Capacity, value, x => message.Capacity = x, (int)PlayerHeartProperty.HeartCapacity); }
        }
    }
}
