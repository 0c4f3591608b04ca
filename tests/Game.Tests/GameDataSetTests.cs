// The shipped tables as GameDataSet loads them: the lookups the server's boot makes, and rewards that
// name rows the server can hand out.
using System.Collections.Generic;
using System.Linq;
using Gravity.DravoRo;
using Xunit;

public class GameDataSetTests : EngineTest
{
    [Fact]
    public void InitLoadsTheTablesOnceAndAnswersTheBootLookups()
    {
        var data = GameDataSet.Instance;
        data.Init();
        var levels = data.levelDataDictionary;
        // The second Init must keep the same dictionary instance, so the tables load only once.
        data.Init();
        Assert.Same(levels, data.levelDataDictionary);
        // The levels must span exactly three chapters.
        Assert.Equal(3, levels.Values.Select(x => x.ChapterID).Distinct().Count());

        foreach (var level in levels.Values)
        {
            // Every level's chapter must list that level.
            Assert.Contains(level.LevelID, data.GetLevelChapterData(level.ChapterID).levelIDs);
        }
        foreach (var character in data.characterItemDataDictionary.Values)
        {
            Assert.NotNull(data.GetCharacterItemUpgradeData(character.ItemID));
        }

        // Collects the KPI type of every mission source. Ladder entries are followed to their
        // mission, and the VIP type comes from VIP data 1.
        var kpiTypes = levels.Values.Select(x => x.TaskType)
            .Concat(data.dailyMissionGroupDictionary.Values.SelectMany(x => x).Select(x => x.Type))
            .Concat(data.starMissionDataDictionary.Values.Select(x => x.Type))
            .Concat(data.activityMissionDataDictionary.Values.Select(x => x.Type))
            .Concat(data.achievementActivityMissionDataDictionary.Values.Select(x => x.Type))
            .Concat(data.achievementMissionDataDictionary.Values.Select(x => x.Type))
            .Concat(data.tutorialMissionDic.Values.Select(x => x.Type))
            .Concat(data.ladderGroupDataDictionary.Values.Select(x => data.GetLadderMissionData(x.MissionID).Type))
            .Append(data.GetVipData(1).Type);
        foreach (var type in kpiTypes)
        {
            // Each type must have a KPI config whose own Type matches.
            Assert.Equal(type, data.GetKPIConfig(type).Type);
        }

        Assert.False(string.IsNullOrEmpty(GameDataSet.GetHintText("ChapterLocked")));
    }

    [Fact]
    public void EveryShippedRewardNamesARowOfItsType()
    {
        var data = GameDataSet.Instance;
        data.Init();
        // A level's first-clear rewards may be null; they are read as empty. Each shop item counts
        // as one of its item, and package items also add their contents.
        var rewards = data.levelDataDictionary.Values.SelectMany(x => x.FixedRewards.Concat(x.FirstClearRewards ?? new List<Reward>()))
            .Concat(data.dailyMissionGroupDictionary.Values.SelectMany(x => x).SelectMany(x => x.Rewards))
            .Concat(data.dailyRewardDataDictionary.Values.SelectMany(x => x.Rewards))
            .Concat(data.achievementMissionDataDictionary.Values.SelectMany(x => x.RewardIDList).Select(x => data.GetAchievementRewardData(x).RewardData))
            .Concat(data.shopItemDataDictionary.Values.Select(x => new Reward(x.ItemRef, 1)))
            .Concat(data.shopItemDataDictionary.Values.Where(x => x.Category == ShopCategory.Package).SelectMany(x => data.GetPackageItemData(x.ItemRef.ItemID).Data));
        foreach (var reward in rewards)
        {
            // The failure message names the reward's type and ID, so a broken row can be found.
            Assert.True(Resolves(data, reward), reward.ItemType + " " + reward.ItemID);
        }
    }

    private static bool Resolves(GameDataSet data, Reward reward)
    {
        switch (reward.ItemType)
        {
            case ItemType.Currency: return data.GetCurrencyItemData(reward.ItemID) != null;
            case ItemType.Heart: return data.GetHeartItemData(reward.ItemID) != null;
            // A fragment counts as found only when the returned row's ItemType is Fragment.
            case ItemType.Fragment: return data.GetFragmentItemData(reward.ItemID).ItemType == ItemType.Fragment;
            case ItemType.Character: return data.GetCharacterItemData(reward.ItemID) != null;
            case ItemType.Pet: return data.GetPetItemData(reward.ItemID) != null;
            case ItemType.PowerUpItem: return data.GetPowerUpItemData(reward.ItemID) != null;
            case ItemType.SpecialItem: return data.GetSpecialItemData(reward.ItemID) != null;
            case ItemType.Package: return data.GetPackageItemData(reward.ItemID) != null;
            // A reward of any other item type fails the test.
            default: return false;
        }
    }
}
