/*
 * Maps each ModifyDataType to at most one AbilitySkillModel.
 */
using System.Collections.Generic;
using Gravity.DravoRo;

public interface IPassiveSkillOwner
{
    Dictionary<ModifyDataType, AbilitySkillModel> AbilitySkill { get; }
}
