// GameDataType: the data a level run hands on to the result screens (GameDataManager.statisticData).
using System;
using Gravity.DravoRo;

public static class GameDataType
{
    [Serializable]
    public class StatisticData
    {
        public GameLevelModeType levelModel;
        public long score;
        public long coinCount;
        public long diamondCount;
        public int dogFoodCount;
        public int exprienceCount;
        public int treasureBoxCount;
        public float coinScale;
        public float scoreScale;
        public bool isSuccess;
        public int starLevel;
        public float progress;
        public int taskValueCount;
    }
}
