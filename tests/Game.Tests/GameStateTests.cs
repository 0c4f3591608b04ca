/*
 * A state message is serialized into a buffer and raised through ClientService as a server push,
 * and GameStateManager's level nodes, page node and daily mission rows are checked against it. A
 * second push of the same message, changed, shows that the mission rows are rebuilt from the
 * latest push. The manager's instance is created before the pushes and cleaned in the finally
 * block, so a failed assertion still cleans it.
 */
using System.Linq;
using Gravity.DravoRo;
using Lidgren.Network;
using Xunit;

public class GameStateTests : EngineTest
{
    [Fact]
    public void StatePushesBecomeLevelNodesAndDailyMissionRows()
    {
        GameDataSet.Instance.Init();
        var gsm = GameStateManager.Instance;
        gsm.CreateInstance();
        try
        {
            // The server's state as it pushes it: level 1 cleared with two stars, level 2 open, and a
            // daily mission done.
            var state = new StateMessage() { UnlockedLevelChapters = 1, UnlockedLevels = 2 };
            state.LevelChapterStates.Add(1, new LevelChapterState());
            state.LevelStates.Add(1, new LevelState() { BestStarLevel = LevelStarNumber.Two });
            state.DailyMissions.Add(101, new MissionMessage() { MissionID = 101, State = MissionState.Completed });
            state.DailyMissions.Add(102, new MissionMessage() { MissionID = 102 });
            var buffer = new NetBuffer();
            state.Serialize(buffer);
            ClientService.Instance.RaisePushStateDataEvent(buffer);

            // BestStarLevel Two becomes a node star count of 2. With UnlockedLevels at 2, level 2
            // is open and level 3 stays locked.
            Assert.Equal(2, gsm.LevelNodeDic[1].NodeStarNumber);
            Assert.False(gsm.LevelNodeDic[2].IsLock);
            Assert.True(gsm.LevelNodeDic[3].IsLock);
            Assert.Same(gsm.LevelNodeDic[2], gsm.CurrentUnlockedLevelNode);
            Assert.Same(gsm.PageNodeDic[1], gsm.NewUnlockPageNode);
            Assert.Equal(new[] { 101, 102 }, gsm.DailyMissionsItemModelList.Select(x => x.NestMissionMsg.MissionID));
            Assert.True(gsm.DailyMissionsItemModelList[0].IsDone);

            // The next push: a new day dropped mission 101, and 102 got done.
            state.DailyMissions.Remove(101);
            // The same message object is changed, then serialized into a fresh buffer, so the push
            // carries only this state.
            state.DailyMissions[102].State = MissionState.Completed;
            buffer = new NetBuffer();
            state.Serialize(buffer);
            ClientService.Instance.RaisePushStateDataEvent(buffer);

            Assert.Equal(new[] { 102 }, gsm.DailyMissionsItemModelList.Select(x => x.NestMissionMsg.MissionID));
            Assert.True(gsm.DailyMissionsItemModelList[0].IsDone);
        }
        finally
        {
            gsm.CleanInstance();
        }
    }
}
