/*
 * Periodically applies a random effect from each equipped pet's skill. When GameData signals
 * initialization, the current and second pets are wrapped in PetSkill entries, skipping revive
 * skills. Update advances each entry's timer only while that entry's last effect has ended. When
 * the timer runs out, it applies a random effect from the skill's list and restarts the timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Gravity.DravoRo;

public class PetSkillCountTimer : MonoBehaviour
{

    /// <summary>
    /// CoolDownTime feeds both the timer interval and the duration override given to each effect.
    /// </summary>
    [Serializable]
    public class PetSkill
    {
        public PetSkillModel petSkillModel;
        public PetSkillData petSkillData;
        public float effectDuration = 3;

        public List<string> randomTypes;
        public PetSkill(PetSkillModel model)
        {
            this.petSkillModel = model;
            this.petSkillData = model.NestSkillData;
            this.effectDuration = model.CoolDownTime;
            this.randomTypes = new List<string>();
            this.randomTypes.AddRange(model.NestSkillData.EffectNames);
            this.timer = new Timer(effectDuration, false);
        }

        internal Timer timer;

        internal BaseEffect currentEffect;

    }

    List<PetSkill> petList;

    void Awake()
    {
        // The handler adds to petList, which is created right after this line in the same Awake.
        GameData.Instance.OnDataInitialized += this.Instance_OnDataInitialized;
        this.petList = new List<PetSkill>();
    }

    void Update()
    {
        if (this.petList == null)
            return;

        for (int i = 0; i < this.petList.Count; i++)
        {
            PetSkill petSkill = this.petList[i];

            //上次随机的效果没有结束
            if (petSkill.currentEffect != null && petSkill.currentEffect.IsTimeEnd == false)
                continue;

            //效果结束,更新计时器
            petSkill.timer.Update();

            if (petSkill.timer.IsEnd)
            {

                //触发随机效果
                ApplyCreateRandomEffect(petSkill);

                //重置
                petSkill.timer.Reset();
            }
        }
    
    }


    /// <summary>
    /// Skipped cases still reset the timer in Update, so the next attempt waits a full interval.
    /// Boss levels, and a dead, victorious or tutorial-mode player, produce no effect.
    /// </summary>
    void ApplyCreateRandomEffect(PetSkill petSkill)
    {
        //进入boss挑战，则宠物无效果生效
        if (LevelManager.Instance && LevelManager.Instance.levelType == LevelType.BossLevel)
            return;

        PlayerController player = PlayerController.Instance;
        if (player)
        {
            if (player.IsDead || player.tutorialMode ||player.IsVictory)
                return;
        }

        var customization = PlayerController.Instance.customization;

        var trans = customization.GetPetTransform(petSkill.petSkillModel);

        GameElementSplineMove.Instance.OnPetCreateEffect(trans.transform.position);

        customization.PlayPetEffect(petSkill.petSkillModel);

        // Random.Range with integers excludes the upper bound, so any entry of randomTypes can be
        // picked.
        var index = UnityEngine.Random.Range(0, petSkill.randomTypes.Count);
        var effectName = petSkill.randomTypes[index];

        petSkill.currentEffect = ItemEffectManager.Instance.AddEffect(effectName, EffectDisplayType.Collected, false);

        // The overrides apply only to modifiable effects without dragon runes; revive skills also
        // keep their own value.
        IParaModifiable paraModifiable = petSkill.currentEffect as IParaModifiable;
        if (paraModifiable != null)
        {
            if (!petSkill.petSkillData.IsApplyDragonRunes)
            {
                paraModifiable.ModifyDuration(petSkill.effectDuration);
                if (!petSkill.petSkillData.IsReviveSkill)
                    paraModifiable.ModifyValue(petSkill.petSkillModel.SkillPara);
            }
                
        }
    }

    private void Instance_OnDataInitialized()
    {
        var petItem = BagManager.Instance.CurrentPetItem;
        if (petItem != null && petItem.PetSkillModel != null)
        {
            if (petItem.PetSkillModel.IsReviveSkill == false)
            {
                var pet = new PetSkill(petItem.PetSkillModel);

                petList.Add(pet);
            }
        }

        petItem = BagManager.Instance.CurrentSecondPetItem;

        if (petItem != null && petItem.PetSkillModel != null)
        {
            if (petItem.PetSkillModel.IsReviveSkill == false)
            {
                var pet = new PetSkill(petItem.PetSkillModel);

                this.petList.Add(pet);
            }
        }

    }
}
