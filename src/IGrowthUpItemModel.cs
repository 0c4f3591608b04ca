/*
 * Read-only upgradable item data: asset, stars, level, name, grade image, new flag, type and
 * skills.
 */
using System.Collections.Generic;
using Gravity.DravoRo;

public interface IGrowthUpItemModel
{
    string AssetName { get; }

    int StarLevel { get; }
       
    int Level { get; }

    string Name { get; }

    string GradeImageName { get; }

    bool IsNew { get; }

    ItemType ModelItemType { get; }

    IList<ISkillModel> GetSkillItemList();
}
