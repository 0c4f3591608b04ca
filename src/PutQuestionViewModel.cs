/*
 * Runs a question board with reward cards. EnterQuestionBoard sets the number of card flips and
 * requests a question from the server. The reply builds shuffled answer and reward models.
 * Choosing an answer starts a timer, and Update then advances a private state machine. Each card
 * click spends one flip and sends a claim request, and the claim reply picks the next state.
 * EnableMask is raised while the board waits on the server or a timer, and lowered when a choice
 * is expected.
 */
using System.Collections.Generic;
using UnityEngine;
using Gravity.DataBinding;
using Gravity.Common;
using Gravity.DravoRo;
using System;

public class PutQuestionViewModel : BindableMonoBehaviour
{
    const string BindName = "PutQuestionViewModel";
    /// <summary>
    /// Seconds between choosing an answer and the next step: the error exit or the reward stage.
    /// flipItemTime is the delay after each successful card claim.
    /// </summary>
    [SerializeField]
    float waitRewardTime = 1.0f;
    [SerializeField]
    float flipItemTime = 1.0f;
    private State state = State.None;  

    /// <summary>
    /// Both formats take the remaining flip count. The first is used while flips remain, the red
    /// one once the count is 0 or below.
    /// </summary>
    const string RemainCountFormat = "可抽次数:<color=#FFF58A>{0}</color>";
    const string NoEnoughCountFormat = "可抽次数:<color=red>{0}</color>";
    int extraCardFlipCount;

    private Timer timer;

    public ICommand ExitCommand { get; private set; }
    public ICommand GetAllCommand { get; private set; }
    internal Action ExitQuestion;

    /// <summary>
    /// The setter also announces RemainCountDesc, because that text is derived from this count.
    /// </summary>
    public int FlipRemainCount
    {
        get { return flipRemainCount; }
        set
        {
            SetProperty(ref flipRemainCount, value);
            NotifyPropertyChanged("RemainCountDesc");
        }
    }

    public string RemainCountDesc
    {
        get
        {
            if (FlipRemainCount <= 0)
            {
                return string.Format(NoEnoughCountFormat, FlipRemainCount);
            }
            else
            {
                return string.Format(RemainCountFormat, FlipRemainCount);
            }
        }
    }

    public string Description
    {
        get { return itemData.QuestionDescription; }
    }

    public ObservableList<AnswerItemModel> AnswerItems
    {
        get { return answerItems; }
        set { SetProperty(ref answerItems, value); }
    }
    private QuestionItemData itemData;
    /// <summary>
    /// selectedItem is the card of the latest claim. extraSelectedItem remembers a card claimed
    /// during the extra-flip stage, so its fly animation can be triggered once a later card is
    /// claimed or the board finishes.
    /// </summary>
    private QuestionRewardModel selectedItem;
    private QuestionRewardModel extraSelectedItem;
    private ObservableList<AnswerItemModel> answerItems;
    private int flipRemainCount;
    /// <summary>
    /// Holds the reward cards not yet claimed. ClaimItemReward removes each clicked card, so the
    /// claim-all reply animates only the rest.
    /// </summary>
    private List<QuestionRewardModel> remainRewardItems;
    private bool answerSuccess;
    public bool AnswerSuccess
    {
        get { return answerSuccess; }
        set { SetProperty(ref answerSuccess, value); }
    }
    private bool selectFinish;
    public bool SelectFinish
    {
        get { return selectFinish; }
        set { SetProperty(ref selectFinish, value); }
    }

    public ObservableList<QuestionRewardModel> RewardItemList
    {
        get { return rewardItemList; }
        set { SetProperty(ref rewardItemList, value); }
    }
    private ObservableList<QuestionRewardModel> rewardItemList;
    private string paymentFormat;
    public string PaymentFormat
    {
        get { return paymentFormat; }
        set { SetProperty(ref paymentFormat, value); }
    }

    private bool enableMask;
    public bool EnableMask
    {
        get { return enableMask; }
        set { SetProperty(ref enableMask, value); }
    }
    
    static PutQuestionViewModel instance;

    /// <summary>
    /// Returns the instance set in Awake. If it is null, it falls back to searching the scene.
    /// OnDestroy clears it.
    /// </summary>
    public static PutQuestionViewModel Instance
    {
        get{ 
            if (instance == null)
            {
                instance = FindObjectOfType<PutQuestionViewModel>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The lists and commands are created here, before the binding source is added and the server
    /// reply events are subscribed, because those handlers fill the lists.
    /// </summary>
    void Start()
    {
        EnableMask = true;
        answerItems = new ObservableList<AnswerItemModel>();
        rewardItemList = new ObservableList<QuestionRewardModel>();
        remainRewardItems = new List<QuestionRewardModel>();
        ExitCommand = new RelayCommand(ExitQuestionBoard);
        GetAllCommand = new RelayCommand(ClaimAllItemReward);
        BindUtility.AddSource(this, BindName);
        ClientService.Instance.ReplyClaimQuestionRewardEvent += OnReplyClaimQuestionRewardEvent;
        ClientService.Instance.ReplyGetQuestionItemEvent += OnReplyGetQuestionItemEvent;
        ClientService.Instance.ReplyGetQuestionOtherRewardsEvent += OnReplyGetQuestionOtherRewardsEvent;
    }

    /// <summary>
    /// Clears and drops both bound lists, then unsubscribes the three reply events. It also removes
    /// the binding source and the static instance.
    /// </summary>
    void OnDestroy()
    {
        answerItems.Clear();
        rewardItemList.Clear();
        rewardItemList = null;
        answerItems = null;
        ClientService.Instance.ReplyClaimQuestionRewardEvent -= OnReplyClaimQuestionRewardEvent;
        ClientService.Instance.ReplyGetQuestionItemEvent -= OnReplyGetQuestionItemEvent;
        ClientService.Instance.ReplyGetQuestionOtherRewardsEvent -= OnReplyGetQuestionOtherRewardsEvent;
        BindUtility.RemoveSource(this);

        instance = null;
    }

    /// <summary>
    /// Does nothing in State.None, so the timer is touched only after an answer or a claim has
    /// created it. ClaimItem and Finish have no branch here: they wait for input or stay as they
    /// are.
    /// </summary>
    void Update()
    {
        if (state == State.None)
        {
            return;
        }

        timer.Update();
        if (state == State.Error)
        {
            if (timer.IsEnd)
            {
                ExitQuestionBoard();
            }
        }
        else if (state == State.Correct)
        {
            // A correct answer moves on to card selection once the wait ends, and the mask is
            // lowered so a card can be clicked.
            if (timer.IsEnd)
            {
                state = State.ClaimItem;
                AnswerSuccess = true;
                EnableMask = false;
            }
        }
        else if (state == State.ClaimSuccess)
        {
            // The final claim has landed. Both claimed cards fly, the extra slot is cleared, and
            // the other cards are revealed together with the claim-all price.
            if (timer.IsEnd)
            {
                selectedItem.FlyEvent.SetTrigger();
                if (null != extraSelectedItem)
                {
                    extraSelectedItem.FlyEvent.SetTrigger();
                }
                extraSelectedItem = null;
                FlipOtherRewardItems();
                state = State.ClaimOther;
            }
        }
        else if (state == State.ClaimExtra)
        {
            // Triggers the fly of the previously claimed extra card unless it is the current one.
            // It then keeps the current card as the pending extra, and lowers the mask for the
            // next click while the state stays ClaimExtra.
            if (timer.IsEnd)
            {
                if (null != extraSelectedItem && extraSelectedItem != selectedItem)
                {
                    extraSelectedItem.FlyEvent.SetTrigger();
                }
                extraSelectedItem = selectedItem;
                EnableMask = false;
            }
        }
        else if (state == State.ClaimOther)
        {
            if (timer.IsEnd)
            {
                EnableMask = false;
                state = State.Finish;
            }

        }
    }

    /// <summary>
    /// Reveals every card and builds the claim-all button text from a hint format, the currency
    /// icon name and the price.
    /// </summary>
    void FlipOtherRewardItems()
    {
        SelectFinish = true;
        foreach (QuestionRewardModel item in rewardItemList)
        {
            item.IsHiddeMask = true;
        }
        string format = GameDataSet.GetHintText("Question_Btn_Get");
        string moneyIconName = PlayerCharacter.ConvertMoneyTypeToIconName(itemData.GetAllPayment.Currency);
        PaymentFormat = string.Format(format, moneyIconName, itemData.GetAllPayment.Price);

    }

    /// <summary>
    /// A failed reply changes nothing. On success, every unclaimed card flies and is marked
    /// FreeSelected, and the board closes.
    /// </summary>
    void OnReplyGetQuestionOtherRewardsEvent(PutQuestionResult result, QuestionRewardReplyMessage replyMsg)
    {
        if (result != PutQuestionResult.Success)
        {
            return;
        }
        foreach (QuestionRewardModel itme in remainRewardItems)
        {
            itme.FlyEvent.SetTrigger();
            itme.RewardItemState = QuestionRewardModel.RewardState.FreeSelected;
        }
        ExitQuestionBoard();
    }

    /// <summary>
    /// The price text is cleared on every reply. On success, the next state depends on the flips
    /// left after ClaimItemReward's decrement. For example, with 2 flips the first click leaves 1
    /// and goes to ClaimExtra, and the second leaves 0 and goes to ClaimSuccess.
    /// </summary>
    void OnReplyClaimQuestionRewardEvent(PutQuestionResult result, QuestionRewardReplyMessage replyMsg)
    {
        PaymentFormat = string.Empty;
        if (result == PutQuestionResult.Success)
        {
            if (state == State.ClaimExtra)
            {
                if (FlipRemainCount > 0)
                {
                    state = State.ClaimExtra;
                }
                else
                {
                    state = State.ClaimSuccess;
                }
                timer = new Timer(flipItemTime);
                selectedItem.IsHiddeMask = true;
                selectedItem.RewardItemState = QuestionRewardModel.RewardState.FreeSelected;
            }
            else
            {
                if (FlipRemainCount > 0)
                {
                    state = State.ClaimExtra;
                }
                else
                {
                    state = State.ClaimSuccess;
                }
                timer = new Timer(flipItemTime);
                selectedItem.IsHiddeMask = true;
                selectedItem.RewardItemState = QuestionRewardModel.RewardState.FreeSelected;
            }
            
        }

        // The mask is raised only on a successful reply; the timer path lowers it again.
        if (result == PutQuestionResult.Success)
        {
            EnableMask = true;
        }
    }

    

    /// <summary>
    /// Ignored unless successful. Otherwise it loads the question data, resets all lists and the
    /// extra card, rebuilds answers and rewards in shuffled order, opens the question message box
    /// and lowers the mask.
    /// </summary>
    void OnReplyGetQuestionItemEvent(PutQuestionResult result, QuestionRewardReplyMessage replyMsg)
    {
        if (result != PutQuestionResult.Success)
        {
            return;
        }
        itemData = GameDataSet.Instance.GetQuestionItemData(replyMsg.Group, replyMsg.QuestionItemID);
        answerItems.Clear();
        rewardItemList.Clear();
        remainRewardItems.Clear();
        extraSelectedItem = null;
        List<QuestionItemData.AnswerItemData> sortedAnswerItems = RandomAnswerItemList(itemData.AnswerItems);
        AnswerItemModel itemModel = null;
        foreach (QuestionItemData.AnswerItemData answerItem in sortedAnswerItems)
        {
            itemModel = new AnswerItemModel(answerItem);
            itemModel.AnswerFlag = answerItem.SortFlag.ToString();
            // itemModel is declared outside the loop, so the copy gives each command its own
            // answer. rewardItemModel below is declared inside its loop and needs no copy.
            var currentItem = itemModel;
            itemModel.SelectedCommand = new RelayCommand(() => { ToggleAnswerItem(currentItem); });
            answerItems.Add(itemModel);

        }

        int index = 0;
        List<Reward> sortedrewardItems = RnadomItemList<Reward>(itemData.RewardItems);
        foreach (Reward rewardItem in sortedrewardItems)
        {
            // The index is the card's position after shuffling, counting from 0.
            QuestionRewardModel rewardItemModel = new QuestionRewardModel(index, rewardItem);
            rewardItemModel.ClickCommand = new RelayCommand(() => { ClaimItemReward(rewardItemModel); });
            rewardItemModel.FlyFinishCommand = new RelayCommand(() => { AddGoldNumber(rewardItemModel); });
            rewardItemList.Add(rewardItemModel);
            remainRewardItems.Add(rewardItemModel);
            index++;
        }
        MessageBoxManager.Instance.Open("QuestionMessagebox", new MessageBoxManager.MessageBoxArgs());
        EnableMask = false;
    }

    /// <summary>
    /// Only currency and fragment items add to a counter. Other item types add nothing.
    /// </summary>
    void AddGoldNumber(RewardItemModel itemModel)
    {
        switch (itemModel.ItemType)
        {
            case ItemType.Currency:
                GameData.Instance.GoldNumber += itemModel.Count;
                break;
            case ItemType.Fragment:
                GameData.Instance.DogFoodCount += itemModel.Count;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Flips are the rounded ExtraCardCount parameter plus one. For example, 1.4 rounds to 1 and
    /// gives 2 flips. The mask stays up until the question reply arrives.
    /// </summary>
    public void EnterQuestionBoard(Action exitAction)
    {
        float questionItemCount = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.ExtraCardCount);
        int removeCnt = Mathf.RoundToInt(questionItemCount);
        FlipRemainCount = removeCnt + 1;
        extraCardFlipCount = 0;
        ExitQuestion = exitAction;
        EnableMask = true;
        ClientService.Instance.ServerService.GetQuestionItem();
    }

    /// <summary>
    /// The count is lowered before the request is sent. The reply handler therefore sees the flips
    /// left after this claim.
    /// </summary>
    void ClaimItemReward(QuestionRewardModel item)
    {
        --FlipRemainCount;
        selectedItem = item;
        remainRewardItems.Remove(item);
        ClientService.Instance.ServerService.ClaimQuestionReward(item);
    }

    void ClaimAllItemReward()
    {
        ClientService.Instance.ServerService.GetQuestionOtherRewards();
    }

    /// <summary>
    /// Null is ignored. Every other answer is reset to None, and the chosen one becomes Correct or
    /// Error by comparing it with RightAnswer.
    /// </summary>
    void ToggleAnswerItem(AnswerItemModel currentItem)
    {
        if (null == currentItem)
        {
            return;
        }

        foreach (AnswerItemModel item in answerItems)
        {
            if (currentItem != item)
            {
                item.ItemState = AnswerState.None;
            }
            else
            {
                if (item.ItemAnswer == itemData.RightAnswer)
                {
                    item.ItemState = AnswerState.Correct;
                }
                else
                {
                    item.ItemState = AnswerState.Error;
                }
            }
        }

        // Both outcomes start the same wait. Update then exits on Error or opens card selection on
        // Correct.
        if (currentItem.ItemState == AnswerState.Correct)
        {
            state = State.Correct;
            timer = new Timer(waitRewardTime);
        }
        else
        {
            state = State.Error;
            timer = new Timer(waitRewardTime);
        }

        EnableMask = true;
    }

    /// <summary>
    /// Calls the exit callback if one was given, returns to State.None, resets the answer and
    /// selection flags, and closes the question message box.
    /// </summary>
    void ExitQuestionBoard()
    {
        if (null != ExitQuestion)
        {
            ExitQuestion();
        }
        state = State.None;
        SelectFinish = false;
        AnswerSuccess = false;
        MessageBoxManager.Instance.Close("QuestionMessagebox");
    }

    /// <summary>
    /// Shuffles a copy, so the input list keeps its order. It makes five random swap attempts. A
    /// draw where x equals y is skipped but still counts, so items can stay in place. With one
    /// item, both indices are always 0.
    /// </summary>
    List<T> RnadomItemList<T>(List<T> itemList)
    {
        int count = 5;
        int x = 0;
        int y = 0;
        List<T> tempItemList = new List<T>();
        tempItemList.AddRange(itemList);
        while(count > 0)
        {
            x = UnityEngine.Random.Range(0, tempItemList.Count);
            y = UnityEngine.Random.Range(0, tempItemList.Count);
            if (x != y)
            {
                T tmpVal = tempItemList[x];
                tempItemList[x] = tempItemList[y];
                tempItemList[y] = tmpVal;
            }
            count--;
        }
        return tempItemList;
    }

    /// <summary>
    /// After shuffling, position becomes the sort flag. For example, the third answer gets
    /// (Answer)2. This writes to the answer data entries themselves, and the flag is later shown as
    /// AnswerFlag.
    /// </summary>
    private List<QuestionItemData.AnswerItemData> RandomAnswerItemList(List<QuestionItemData.AnswerItemData> itemList)
    {
        int index = 0;
        List<QuestionItemData.AnswerItemData> tempItemLIst = RnadomItemList(itemList);
        
        for (index = 0; index < tempItemLIst.Count; index++)
        {
            tempItemLIst[index].SortFlag = (Answer)index;
        }
        return tempItemLIst;
    }

    /// <summary>
    /// Update moves Correct to ClaimItem, and ClaimSuccess to ClaimOther and then Finish. Error
    /// exits the board. ClaimExtra repeats for each extra flip.
    /// </summary>
    private enum State
    {
        None,
        Correct,
        ClaimItem,
        ClaimSuccess,
        ClaimOther,
        Finish,
        Error,
        ClaimExtra, //抽额外一次
        
        
    }

}
