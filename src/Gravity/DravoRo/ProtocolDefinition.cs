/*
 * Message classes that carry game, account, mail, social, payment, popup and gacha-slot state
 * across a Lidgren NetBuffer as deltas. Each scalar setter passes its field and a fixed bit index
 * to the inherited SetProperty. Serialize writes the inherited dirtyFlags as a header, then only
 * the fields whose bits are set, then clears the flags; Deserialize reads that header and assigns
 * just those fields through the same setters. MailboxMessage and SocialMessage write no header of
 * their own and hand their dictionaries, whose values are MailMessage, Friend and
 * FriendNotification, to dictionary-delta helpers. Fields go on the wire with no tags, so each
 * setter's bit index, the write order in Serialize and the read order and types in Deserialize
 * must stay in step.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;

using Gravity.DataBinding;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Player progress snapshot with three tracked fields at bits 0 to 2: LadderGroup, LadderScore
    /// and PlayerLevel. A one-byte mask is enough because the highest bit used is 2, giving a
    /// largest mask of 7.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class GameStateMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private LadderTournamentGroup ladderGroup;
        public LadderTournamentGroup LadderGroup
        {
            get { return ladderGroup; }
            // The third argument to SetProperty is the bit that Serialize and Deserialize test for
            // this field (here 0), so a new property needs a fresh index and matching branches in
            // both methods. NotifyPropertyChanged runs on every assignment after SetProperty, with
            // no check here for an unchanged value.
            set { SetProperty(ref ladderGroup, value, 0); NotifyPropertyChanged("LadderGroup"); }
        }

        private long ladderScore;
        public long LadderScore
        {
            get { return ladderScore; }
            set { SetProperty(ref ladderScore, value, 1); NotifyPropertyChanged("LadderScore"); }
        }

        private int playerLevel;
        public int PlayerLevel
        {
            get { return playerLevel; }
            set { SetProperty(ref playerLevel, value, 2); NotifyPropertyChanged("PlayerLevel"); }
        }


        #region Network Reconciliation
        /// <summary>
        /// Writes a one-byte mask and then, in bit order, only the fields whose bits are set.
        /// Example: if only LadderScore changed, the mask is 2 (binary 010), so the buffer gets the
        /// byte 2 followed by the eight-byte long, and LadderGroup and PlayerLevel are left out.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // The cast keeps only the low eight bits of dirtyFlags, which is why classes with at
            // most eight tracked fields use a byte header. The tests below still read the field
            // itself, not the written byte.
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                // The enum goes on the wire as a 32-bit int and Deserialize casts it back from
                // ReadInt32. Changing either side alone shifts every later read.
                buffer.Write((int)LadderGroup);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                // LadderScore is a long, so this writes 64 bits, and the reader uses ReadInt64 to
                // match.
                buffer.Write(LadderScore);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                buffer.Write(PlayerLevel);
            }
            // Clearing after the writes means each change is sent once: a second Serialize with no
            // assignments in between writes only the byte 0. Resetting before the tests would send
            // an empty mask and drop the pending changes.
            this.dirtyFlags = 0;
        }

        /// <summary>
        /// Applies a delta written by Serialize. It reads the mask, then for each set bit reads a
        /// value of the same type, in the same order, and assigns it. Fields whose bits are clear
        /// keep their current values, so a mask of 0 consumes one byte and changes nothing.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            // This local shadows the inherited dirtyFlags field, which this method neither reads
            // nor clears.
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                // Assigning through the property rather than the field calls SetProperty with bit
                // 0 and raises PropertyChanged. Bound listeners therefore see received values the
                // same way as local ones.
                LadderGroup = (LadderTournamentGroup)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                LadderScore = buffer.ReadInt64();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                PlayerLevel = buffer.ReadInt32();
            }
        }
        #endregion

        /// <summary>
        /// Subscribers receive the sender and the property name as a plain string, not an
        /// event-args object.
        /// </summary>
        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local before the null test. If another thread removes
            // the last handler between the test and the call, the call still uses the copy and
            // does not hit null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Per-chapter state with ID, star count and claim flag at bits 0, 1 and 2. It is sent with the
    /// same one-byte mask layout as GameStateMessage.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class LevelChapterState : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private int levelChapterID;
        public int LevelChapterID
        {
            get { return levelChapterID; }
            set { SetProperty(ref levelChapterID, value, 0); NotifyPropertyChanged("LevelChapterID"); }
        }

        private int levelChapterStarNumber;
        public int LevelChapterStarNumber
        {
            get { return levelChapterStarNumber; }
            set { SetProperty(ref levelChapterStarNumber, value, 1); NotifyPropertyChanged("LevelChapterStarNumber"); }
        }

        private ClaimLevelChapterRewardFlag claimState;
        public ClaimLevelChapterRewardFlag ClaimState
        {
            get { return claimState; }
            set { SetProperty(ref claimState, value, 2); NotifyPropertyChanged("ClaimState"); }
        }

        #region Network Reconciliation
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(LevelChapterID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(LevelChapterStarNumber);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                // ClaimState travels as an int. Deserialize casts ReadInt32 back to
                // ClaimLevelChapterRewardFlag, and the cast accepts any int, whether or not the
                // enum names it.
                buffer.Write((int)ClaimState);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                LevelChapterID = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                LevelChapterStarNumber = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                ClaimState = (ClaimLevelChapterRewardFlag)buffer.ReadInt32();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Account identity as three strings at bits 0 to 2. Strings are written with Write(string) and
    /// read back with ReadString, so their lengths vary and only the mask says which of them
    /// follow.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class AccountMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private string userID;
        public string UserID
        {
            get { return userID; }
            set { SetProperty(ref userID, value, 0); NotifyPropertyChanged("UserID"); }
        }

        private string username;
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value, 1); NotifyPropertyChanged("Username"); }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value, 2); NotifyPropertyChanged("Icon"); }
        }

        #region Network Reconciliation
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(UserID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(Username);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                buffer.Write(Icon);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                UserID = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                Username = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                Icon = buffer.ReadString();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Container for the int-keyed mail inbox, with MailMessage as the value type. Unlike the
    /// scalar messages it has no mask header of its own: the wire content is whatever the
    /// dictionary-delta helpers write and read.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class MailboxMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        /// <summary>
        /// There is no setter, so the dictionary created in the constructor stays the one instance
        /// for the object's lifetime. Deserialize passes that same instance to the reader, so
        /// anything holding a reference to Inbox keeps seeing updates.
        /// </summary>
        private ObservableDictionary<int, MailMessage> inbox;
        public ObservableDictionary<int, MailMessage> Inbox
        {
            get { return inbox; }
        }

        /// <summary>
        /// Plain companion dictionary, passed only as the second argument of
        /// WriteMessageDictionaryDelta. Apart from its creation in the constructor, no other code
        /// in this class reads or changes it, and Deserialize does not use it.
        /// </summary>
        private Dictionary<int, MailMessage> _inbox;

        public MailboxMessage()
        {
            this.inbox = new ObservableDictionary<int, MailMessage>();
            this._inbox = new Dictionary<int, MailMessage>();
        }

        #region Network Reconciliation
        /// <summary>
        /// dirtyFlags is zeroed first and never written, because this class has no tracked scalar
        /// fields. The output is the inbox delta alone.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            this.dirtyFlags = 0;
            buffer.WriteMessageDictionaryDelta(inbox, _inbox);
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Reads with the matching helper in the same position as Serialize. The companion
            // dictionary is not passed, so only the observable Inbox changes on the receiving
            // side.
            buffer.ReadMessageDictionaryDelta(inbox);
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Single mail entry with nine tracked fields at bits 0 to 8, plus an untracked Rewards list.
    /// Bit 8 does not fit in a byte, so this class uses a 16-bit mask header where the others use
    /// one byte.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class MailMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private int mailID;
        public int MailID
        {
            get { return mailID; }
            set { SetProperty(ref mailID, value, 0); NotifyPropertyChanged("MailID"); }
        }

        private MailState state;
        public MailState State
        {
            get { return state; }
            set { SetProperty(ref state, value, 1); NotifyPropertyChanged("State"); }
        }

        private MailType type;
        public MailType Type
        {
            get { return type; }
            set { SetProperty(ref type, value, 2); NotifyPropertyChanged("Type"); }
        }

        private MailExpireType expireType;
        public MailExpireType ExpireType
        {
            get { return expireType; }
            set { SetProperty(ref expireType, value, 3); NotifyPropertyChanged("ExpireType"); }
        }

        private MailContentType contentType;
        public MailContentType ContentType
        {
            get { return contentType; }
            set { SetProperty(ref contentType, value, 4); NotifyPropertyChanged("ContentType"); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value, 5); NotifyPropertyChanged("Title"); }
        }

        private string content;
        public string Content
        {
            get { return content; }
            set { SetProperty(ref content, value, 6); NotifyPropertyChanged("Content"); }
        }

        private DateTime sendDate;
        public DateTime SendDate
        {
            get { return sendDate; }
            set { SetProperty(ref sendDate, value, 7); NotifyPropertyChanged("SendDate"); }
        }

        private DateTime expireDate;
        public DateTime ExpireDate
        {
            get { return expireDate; }
            set { SetProperty(ref expireDate, value, 8); NotifyPropertyChanged("ExpireDate"); }
        }

        /// <summary>
        /// Rewards has no bit index. Serialize writes the whole list after the masked fields on
        /// every call, whatever the mask holds.
        /// </summary>
        [MessageSerializable]
        private List<Reward> rewards;
        public List<Reward> Rewards
        {
            get { return rewards; }
            // Replacing the list bypasses SetProperty and NotifyPropertyChanged, so it neither
            // passes a bit index nor alerts subscribers. The new list is still sent in full on the
            // next Serialize.
            set { this.rewards = value; }
        }

        public MailMessage()
        {
            // Starts with an empty list, so Serialize and Deserialize have a list to write from
            // and read into.
            this.rewards = new List<Reward>();
        }

        #region Network Reconciliation
        /// <summary>
        /// Example: if only Title (bit 5, value 32) and ExpireDate (bit 8, value 256) changed, the
        /// mask is 288. It is written as a short, followed by the title string, the expire date and
        /// then the full rewards collection. A byte header would cut 288 down to 32, and the reader
        /// would never read ExpireDate.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // A short holds bits 0 to 14 as positive values, leaving room for six more tracked
            // fields. Beyond that, the header type must change on both sides together.
            buffer.Write((short)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(MailID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write((int)State);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                buffer.Write((int)Type);
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                buffer.Write((int)ExpireType);
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                buffer.Write((int)ContentType);
            }
            if ((dirtyFlags & (1 << 5)) != 0)
            {
                buffer.Write(Title);
            }
            if ((dirtyFlags & (1 << 6)) != 0)
            {
                buffer.Write(Content);
            }
            if ((dirtyFlags & (1 << 7)) != 0)
            {
                // DateTime values go through the buffer's Write(DateTime) overload and come back
                // through ReadDateTime, so both sides must use this pair.
                buffer.Write(SendDate);
            }
            if ((dirtyFlags & (1 << 8)) != 0)
            {
                buffer.Write(ExpireDate);
            }
            // The mask is cleared before the rewards are written, but the rewards do not depend on
            // it. Swapping these two lines would not change the output.
            this.dirtyFlags = 0;
            buffer.WriteCollection(rewards);
        }

        /// <summary>
        /// Mirrors Serialize: a 16-bit mask, then the flagged fields in bit order, then the rewards
        /// collection. The collection is read every time because the writer always appends it.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            // ReadInt16 matches the short header. Reading a byte here would leave the second mask
            // byte to be taken as the start of the first field.
            var dirtyFlags = buffer.ReadInt16();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                MailID = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                State = (MailState)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                Type = (MailType)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                ExpireType = (MailExpireType)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                ContentType = (MailContentType)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 5)) != 0)
            {
                Title = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 6)) != 0)
            {
                Content = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 7)) != 0)
            {
                SendDate = buffer.ReadDateTime();
            }
            if ((dirtyFlags & (1 << 8)) != 0)
            {
                ExpireDate = buffer.ReadDateTime();
            }
            // The collection is read into the existing rewards list; the field itself is not
            // reassigned here, so the list instance is kept.
            buffer.ReadCollection(rewards);
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Container for two int-keyed dictionaries, friends and friend notifications. They are
    /// synchronised through the dictionary-delta helpers, with no mask header of this class's own.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class SocialMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private ObservableDictionary<int, Friend> friends;
        public ObservableDictionary<int, Friend> Friends
        {
            get { return friends; }
        }

        private ObservableDictionary<int, FriendNotification> friendNotifications;
        public ObservableDictionary<int, FriendNotification> FriendNotifications
        {
            get { return friendNotifications; }
        }

        /// <summary>
        /// Private companions to the two observable dictionaries; each is passed only to the
        /// writer, alongside its public counterpart.
        /// </summary>
        private Dictionary<int, Friend> _friends;
        private Dictionary<int, FriendNotification> _friendNotifications;

        public SocialMessage()
        {
            this.friends = new ObservableDictionary<int, Friend>();
            this.friendNotifications = new ObservableDictionary<int, FriendNotification>();
            this._friends = new Dictionary<int, Friend>();
            this._friendNotifications = new Dictionary<int, FriendNotification>();
        }

        #region Network Reconciliation
        /// <summary>
        /// Friends are written before notifications, and Deserialize reads them in that same order.
        /// Swapping one side alone would make each reader parse the other dictionary's data.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            this.dirtyFlags = 0;
            buffer.WriteMessageDictionaryDelta(friends, _friends);
            buffer.WriteMessageDictionaryDelta(friendNotifications, _friendNotifications);
        }

        public void Deserialize(NetBuffer buffer)
        {
            buffer.ReadMessageDictionaryDelta(friends);
            buffer.ReadMessageDictionaryDelta(friendNotifications);
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// One friend entry, the value type of SocialMessage.Friends. Seven tracked fields at bits 0 to
    /// 6 give a largest mask of 127, which still fits the one-byte header.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class Friend : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        private int instanceID;
        public int InstanceID
        {
            get { return instanceID; }
            // InstanceID sits at bit 0 like any other tracked field, so it is sent only when its
            // bit is set, not on every delta.
            set { SetProperty(ref instanceID, value, 0); NotifyPropertyChanged("InstanceID"); }
        }

        private string userID;
        public string UserID
        {
            get { return userID; }
            set { SetProperty(ref userID, value, 1); NotifyPropertyChanged("UserID"); }
        }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value, 2); NotifyPropertyChanged("UserName"); }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value, 3); NotifyPropertyChanged("Icon"); }
        }

        private int playerLevel;
        public int PlayerLevel
        {
            get { return playerLevel; }
            set { SetProperty(ref playerLevel, value, 4); NotifyPropertyChanged("PlayerLevel"); }
        }

        private LadderTournamentGroup ladderGroup;
        public LadderTournamentGroup LadderGroup
        {
            get { return ladderGroup; }
            set { SetProperty(ref ladderGroup, value, 5); NotifyPropertyChanged("LadderGroup"); }
        }

        private long ladderScore;
        public long LadderScore
        {
            get { return ladderScore; }
            set { SetProperty(ref ladderScore, value, 6); NotifyPropertyChanged("LadderScore"); }
        }

        #region Network Reconciliation
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(InstanceID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(UserID);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                buffer.Write(UserName);
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                buffer.Write(Icon);
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                buffer.Write(PlayerLevel);
            }
            if ((dirtyFlags & (1 << 5)) != 0)
            {
                buffer.Write((int)LadderGroup);
            }
            if ((dirtyFlags & (1 << 6)) != 0)
            {
                buffer.Write(LadderScore);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                InstanceID = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                UserID = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                UserName = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                Icon = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                PlayerLevel = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 5)) != 0)
            {
                LadderGroup = (LadderTournamentGroup)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 6)) != 0)
            {
                LadderScore = buffer.ReadInt64();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// One friend notification, the value type of SocialMessage.FriendNotifications, with five
    /// tracked fields at bits 0 to 4 under a one-byte mask.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class FriendNotification : MarkableObject, IMessage, INotifyPropertyChanged, INetworkObject
    {
        private int instanceID;
        public int InstanceID
        {
            get { return instanceID; }
            set { SetProperty(ref instanceID, value, 0); NotifyPropertyChanged("InstanceID"); }
        }

        private string userID;
        public string UserID
        {
            get { return userID; }
            set { SetProperty(ref userID, value, 1); NotifyPropertyChanged("UserID"); }
        }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value, 2); NotifyPropertyChanged("UserName"); }
        }

        private DateTime time;
        public DateTime Time
        {
            get { return time; }
            set { SetProperty(ref time, value, 3); NotifyPropertyChanged("Time"); }
        }

        private FriendNotificationState state;
        public FriendNotificationState State
        {
            get { return state; }
            set { SetProperty(ref state, value, 4); NotifyPropertyChanged("State"); }
        }

        #region Network Reconciliation
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(InstanceID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(UserID);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                buffer.Write(UserName);
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                buffer.Write(Time);
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                buffer.Write((int)State);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                InstanceID = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                UserID = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                UserName = buffer.ReadString();
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                Time = buffer.ReadDateTime();
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                // State is read as an int and cast to FriendNotificationState, matching the int
                // cast written by Serialize.
                State = (FriendNotificationState)buffer.ReadInt32();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Per-level best score with two tracked fields. Unlike the other classes here, it has no
    /// PropertyChanged event, its setters only call SetProperty, and its attribute's first argument
    /// is false.
    /// </summary>
    [MessageCodeGeneration(false, true)]
    public class LevelScore : MarkableObject, IMessage
    {
        private int levelID;
        public int LevelID
        {
            get { return levelID; }
            set { SetProperty(ref levelID, value, 0); }
        }

        private int bestScore;
        public int BestScore
        {
            get { return bestScore; }
            set { SetProperty(ref bestScore, value, 1); }
        }

        #region Network Reconciliation
        /// <summary>
        /// Same one-byte mask scheme. With both fields changed the mask is 3, and the buffer holds
        /// the byte 3, then LevelID, then BestScore.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(LevelID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(BestScore);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                LevelID = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                BestScore = buffer.ReadInt32();
            }
        }
        #endregion
    }

    /// <summary>
    /// Purchase-related state at bits 0 to 4, under a one-byte mask: an enum, an int, two floats
    /// and a bool.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class PaymentStateMessage : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private PackageCategoryFlag packageFlag;
        public PackageCategoryFlag PackageFlag
        {
            get { return packageFlag; }
            set { SetProperty(ref packageFlag, value, 0); NotifyPropertyChanged("PackageFlag"); }
        }

        private int dailyRewardFactor;
        public int DailyRewardFactor
        {
            get { return dailyRewardFactor; }
            set { SetProperty(ref dailyRewardFactor, value, 1); NotifyPropertyChanged("DailyRewardFactor"); }
        }

        private float coinSaleDiscount;
        public float CoinSaleDiscount
        {
            get { return coinSaleDiscount; }
            set { SetProperty(ref coinSaleDiscount, value, 2); NotifyPropertyChanged("CoinSaleDiscount"); }
        }

        private float heartSaleDiscount;
        public float HeartSaleDiscount
        {
            get { return heartSaleDiscount; }
            set { SetProperty(ref heartSaleDiscount, value, 3); NotifyPropertyChanged("HeartSaleDiscount"); }
        }

        private bool removeAds;
        public bool RemoveAds
        {
            get { return removeAds; }
            set { SetProperty(ref removeAds, value, 4); NotifyPropertyChanged("RemoveAds"); }
        }

        #region Network Reconciliation
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write((int)PackageFlag);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(DailyRewardFactor);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                // Floats are written as 32-bit singles and read with ReadSingle. Changing a
                // property type to double would need both sides changed together.
                buffer.Write(CoinSaleDiscount);
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                buffer.Write(HeartSaleDiscount);
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                // Lidgren's NetBuffer stores a bool as one bit, and ReadBoolean reads that one bit
                // back. This is the last field, so nothing follows it in this message.
                buffer.Write(RemoveAds);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                PackageFlag = (PackageCategoryFlag)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                DailyRewardFactor = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                CoinSaleDiscount = buffer.ReadSingle();
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                HeartSaleDiscount = buffer.ReadSingle();
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                RemoveAds = buffer.ReadBoolean();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// Counter for a popup condition, with the condition enum at bit 0 and the count at bit 1.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class PopupConditionState : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private PopupCondition condition;
        public PopupCondition Condition
        {
            get { return condition; }
            set { SetProperty(ref condition, value, 0); NotifyPropertyChanged("Condition"); }
        }

        private int count;
        public int Count
        {
            get { return count; }
            set { SetProperty(ref count, value, 1); NotifyPropertyChanged("Count"); }
        }

        #region Network Reconciliation
        /// <summary>
        /// Example: a changed Count alone gives mask 2, so the buffer holds the byte 2 and then the
        /// int count. The receiver leaves Condition as it was.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write((int)Condition);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write(Count);
            }
            this.dirtyFlags = 0;
        }

        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                Condition = (PopupCondition)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                Count = buffer.ReadInt32();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }

    /// <summary>
    /// State of one timed gacha box slot: seven tracked fields at bits 0 to 6 under a one-byte
    /// mask. They mix ints, enums written as ints, a DateTime and two bools.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class GachaboxSlotState : MarkableObject, IMessage, INotifyPropertyChanged
    {
        private int itemID;
        public int ItemID
        {
            get { return itemID; }
            set { SetProperty(ref itemID, value, 0); NotifyPropertyChanged("ItemID"); }
        }

        private TimeGachaboxSlot slot;
        public TimeGachaboxSlot Slot
        {
            get { return slot; }
            set { SetProperty(ref slot, value, 1); NotifyPropertyChanged("Slot"); }
        }

        private TimeGachaboxType gachaboxType;
        public TimeGachaboxType GachaboxType
        {
            get { return gachaboxType; }
            set { SetProperty(ref gachaboxType, value, 2); NotifyPropertyChanged("GachaboxType"); }
        }

        private DateTime startTime;
        public DateTime StartTime
        {
            get { return startTime; }
            set { SetProperty(ref startTime, value, 3); NotifyPropertyChanged("StartTime"); }
        }

        private bool isOccupy;
        public bool IsOccupy
        {
            get { return isOccupy; }
            set { SetProperty(ref isOccupy, value, 4); NotifyPropertyChanged("IsOccupy"); }
        }

        private GachaboxOpenState state;
        public GachaboxOpenState State
        {
            get { return state; }
            set { SetProperty(ref state, value, 5); NotifyPropertyChanged("State"); }
        }

        private bool isViewAd;
        public bool IsViewAd
        {
            get { return isViewAd; }
            set { SetProperty(ref isViewAd, value, 6); NotifyPropertyChanged("IsViewAd"); }
        }

        #region Network Reconciliation
        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)this.dirtyFlags);
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                buffer.Write(ItemID);
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                buffer.Write((int)Slot);
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                buffer.Write((int)GachaboxType);
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                buffer.Write(StartTime);
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                // The two bools, IsOccupy at bit 4 and IsViewAd at bit 6, are each sent as one
                // bit. The enum at bit 5 between them is a full 32-bit int.
                buffer.Write(IsOccupy);
            }
            if ((dirtyFlags & (1 << 5)) != 0)
            {
                buffer.Write((int)State);
            }
            if ((dirtyFlags & (1 << 6)) != 0)
            {
                buffer.Write(IsViewAd);
            }
            this.dirtyFlags = 0;
        }

        /// <summary>
        /// Reads fields in the same bit order as Serialize. Each enum comes back through ReadInt32
        /// and a cast, each bool through ReadBoolean, and StartTime through ReadDateTime.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            var dirtyFlags = buffer.ReadByte();
            if ((dirtyFlags & (1 << 0)) != 0)
            {
                ItemID = buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 1)) != 0)
            {
                Slot = (TimeGachaboxSlot)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 2)) != 0)
            {
                GachaboxType = (TimeGachaboxType)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 3)) != 0)
            {
                StartTime = buffer.ReadDateTime();
            }
            if ((dirtyFlags & (1 << 4)) != 0)
            {
                IsOccupy = buffer.ReadBoolean();
            }
            if ((dirtyFlags & (1 << 5)) != 0)
            {
                State = (GachaboxOpenState)buffer.ReadInt32();
            }
            if ((dirtyFlags & (1 << 6)) != 0)
            {
                IsViewAd = buffer.ReadBoolean();
            }
        }
        #endregion

        public event Action<object, string> PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }
}
