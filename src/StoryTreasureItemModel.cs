/*
 * Holds a story-treasure star mission's static data together with its current mission message,
 * which starts as an empty message and is replaced by SetMissionStateMsg.
 */
using Gravity.DataBinding;
using UnityEngine;
using Gravity.DravoRo;
public class StoryTreasureItemModel
    :BindableObject
{
    private StarMissionData nestStarMissionData;
    private MissionMessage nestMissionMessage;

    public StoryTreasureItemModel(StarMissionData data)
    {
        nestStarMissionData = data;
         nestMissionMessage=new MissionMessage();
        
    }
    public StarMissionData NestStarMissionData { get { return nestStarMissionData; } }
    public MissionMessage NestMissionMessage { get { return nestMissionMessage; } }

    public void SetMissionStateMsg(MissionMessage msg)
    {
        // A null message is ignored and the previous one is kept.
        if (msg == null)
            return;
        nestMissionMessage = msg;
    }
}
