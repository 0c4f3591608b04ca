/*
 * Links a question item ID and its group to one reward item.
 */
namespace Gravity.DravoRo
{
    public class QuestionRewardReplyMessage
    {
        public string QuestionItemID;
        public QuestionGroup Group;
        public RewardItemModel rewardItem;
    }
}
