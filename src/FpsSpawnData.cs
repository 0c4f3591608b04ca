/*
 * Config records for one FPS level: arrow supply, up to three kill targets with their rewards, and
 * a timed list of waves, each giving normal and flying enemy counts.
 */
using System.Collections.Generic;
using Gravity.DravoRo;
using Gravity.ExcelSerializer;
using UnityEngine;

public class FpsSpawnConfigData
{
    public int LevelID;

    [DisplayName("弓箭数量")]
    public int ArrowCount;
    
    [DisplayName("奖励配置(只支持金币和狗粮)")]
    public List<Reward> Rewards;
    
    [DisplayName("目标")]
    public List<int> TargetValues;
    [DisplayName("生成规则配置")]
    public List<SpawnConfigItem> ConfigItems;
}

public class SpawnConfigItem
{
    /// <summary>
    /// Seconds of elapsed round time after which this wave may spawn.
    /// </summary>
    public float TimeStamp;
    public int NormalCount;
    public int FlyingCount;
}
