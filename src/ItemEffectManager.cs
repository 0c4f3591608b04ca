/*
 * Runs the player's item effects. Each prefab name maps to a pool of effect instances; AddEffect
 * takes or merges an instance and registers it in the name dictionary, the update list, the fx
 * list and the cancelable list, and RemoveEffect undoes that registration. Update ticks every
 * registered effect, drops expired ones after the loop and rotates a display queue, so one effect
 * model is shown through data binding while others wait. Start builds every collection, so effects
 * can only be added after it has run.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System.Linq;

public class ItemEffectManager : BindableMonoBehaviour
{
    /// <summary>
    /// Ticked every frame from Update when set; its target is cleared by DeadRemove.
    /// </summary>
    public MagnetEffect moveToPlayerEffect;

    /// <summary>
    /// Each prefab's name becomes its effect key; names must be unique because Start adds them with
    /// Dictionary.Add, which throws on a duplicate.
    /// </summary>
    public GameObject[] prefabs;

    /// <summary>
    /// When true, every add and every removal by instance is logged.
    /// </summary>
    public bool enableDebug;

    //-----------------------------------------------
    // Debug
    //-----------------------------------------------
#region Debug

    public int windowID;

    public Rect windowRect;

#endregion

    /// <summary>
    /// Effect names that CheckStateValid still accepts while the player is dead.
    /// </summary>
    public readonly string[] DeadCanAddEffect = { "DeadBoostPlayerStateEffect", "FuryAttackEffect" };

    // 全部的effect字典
    public Dictionary<string, GameObject> itemPrefabDictionary;

    // 名字字典
    public Dictionary<string, List<BaseEffect>> nameDictionary;

    // 预设实例队列
    private Dictionary<string, List<GameObject>> itemEffectContainer;

    // 更新的
    private List<BaseEffect> updateList;

    // 废弃的
    private List<BaseEffect> pendingList;

    // 可以取消的list
    private List<BaseEffect> cancelableEffectList;

    // 特殊状态的效果(只会存在一个特殊状态的效果)
    private PlayerStateEffect currentStateEffect;

    // 特效的粒子系统的list
    private List<ParticleSystem> effectFxList;

    #region View

    /// <summary>
    /// Binding name
    /// </summary>
    public readonly string BindName = "ItemEffectManager";

    // 等下正在等待显示界面的Effect
    private List<ItemEffectModel> pendingDisplayEffectList;
    /// <summary>
    /// Holds expired display-queue entries so Update removes them after scanning instead of
    /// mid-loop.
    /// </summary>
    private List<ItemEffectModel> displayGarbageList;

    #endregion

    //-----------------------------------------------
    // Binding Element
    //-----------------------------------------------
    #region Binding Element

    private ItemEffectModelWrapper currentDisplayEffect;

    /// <summary>
    /// Start assigns this wrapper once; afterwards what it shows is switched with ReplaceSource,
    /// and a null source is how the display is cleared.
    /// </summary>
    public ItemEffectModelWrapper CurrentDisplayEffect
    {
        get { return currentDisplayEffect; }
        set { SetProperty(ref currentDisplayEffect, value); }
    }

    private ItemEffectModelWrapper boughtEffect;

    /// <summary>
    /// Cleared by RemoveEffect(BaseEffect) when its source is the removed effect's model.
    /// </summary>
    public ItemEffectModelWrapper BoughtEffect
    {
        get { return boughtEffect; }
        set { SetProperty(ref boughtEffect, value); }
    }

    #endregion

    private static ItemEffectManager instance;
    /// <summary>
    /// Falls back to FindObjectOfType when Awake has not run yet or OnDisable cleared the field,
    /// and returns null with a warning if none is found.
    /// </summary>
    public static ItemEffectManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = GameObject.FindObjectOfType<ItemEffectManager>();
                if (!instance)
                {
                    Debug.LogWarning("Can't find ItemEffeceManager instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        // Clearing makes Instance search the scene again instead of returning a disabled manager.
        instance = null;
    }

    void Start()
    {
        // 初始化效果list
        cancelableEffectList = new List<BaseEffect>();
        itemEffectContainer = new Dictionary<string, List<GameObject>>();

        // 显示用的
        pendingDisplayEffectList = new List<ItemEffectModel>();
        displayGarbageList = new List<ItemEffectModel>();

        CurrentDisplayEffect = new ItemEffectModelWrapper(null);
        BoughtEffect = new ItemEffectModelWrapper(null);
        
        // 建立一个item效果实例
        itemPrefabDictionary = new Dictionary<string, GameObject>();
        nameDictionary = new Dictionary<string, List<BaseEffect>>();
        updateList = new List<BaseEffect>();
        pendingList = new List<BaseEffect>();
        effectFxList = new List<ParticleSystem>();

        // Preloads one inactive instance per prefab, parented to the manager with an identity
        // local transform, as that prefab's first pooled instance.
        for (int i = 0; i < prefabs.Length; ++i)
        {
            var prefab = prefabs[i];

            itemPrefabDictionary.Add(prefab.name, prefab);
            var itemInstance = Instantiate(prefab);
            itemInstance.transform.parent = this.transform;
            itemInstance.transform.localPosition = Vector3.zero;
            itemInstance.transform.localScale = Vector3.one;
            itemInstance.transform.localRotation = Quaternion.identity;
            itemInstance.SetActive(false);

            itemEffectContainer.Add(prefab.name, new List<GameObject> { itemInstance });
        }

        var bindingManager = BindingManager.Instance;
        // Publishes this object to the binding system under BindName; OnDestroy removes it again.
        bindingManager.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        var bindingManager = BindingManager.Instance;
        if (bindingManager != null)
        {
            bindingManager.RemoveSource(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (moveToPlayerEffect)
        {
            moveToPlayerEffect.OnUpdate();
        }

        // Expired effects are unregistered at once but only taken out of updateList after the
        // loop, since removing inside this indexed loop would skip the next element.
        for (int i = 0; i < updateList.Count; i++)
        {
            var effect = updateList[i];

            // Null or destroyed entries are dropped without RemoveEffect or OnRemoveEffect.
            if (effect == null || effect.gameObject == null)
            {
                pendingList.Add(effect);
                continue;
            }

            effect.OnUpdate();

            if (effect.IsTimeEnd)
            {
                RemoveEffect(effect);
                pendingList.Add(effect);
            }

            effect = null;
        }

        // Also drops the effect from the cancelable list, so CancelEffect will not remove it a
        // second time.
        for (int i = 0; i < pendingList.Count; i++)
        {
            var effect = pendingList[i];

            updateList.Remove(effect);
            if (cancelableEffectList.Contains(effect))
            {
                cancelableEffectList.Remove(effect);
            }

            pendingList[i] = null;
        }

        if (pendingList.Count > 0)
        {
            pendingList.Clear();
        }

        // Null or expired models are purged from the display queue in two passes so the list is
        // not changed while it is scanned.
        for (int i = 0; i < pendingDisplayEffectList.Count; i++)
        {
            var model = pendingDisplayEffectList[i];

            if (model == null || model.IsTimeEnd)
            {
                displayGarbageList.Add(model);
            }
        }

        for (int i = 0; i < displayGarbageList.Count; i++)
        {
            pendingDisplayEffectList.Remove(displayGarbageList[i]);
            displayGarbageList[i] = null;
        }
        displayGarbageList.Clear();

        // When the shown effect has ended, the oldest queued model takes over, at most one per
        // frame.
        if (CurrentDisplayEffect.IsTimeEnd && pendingDisplayEffectList.Count > 0)
        {
            CurrentDisplayEffect.ReplaceSource(pendingDisplayEffectList[0]);
            pendingDisplayEffectList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Debug window body: one button per prefab, which calls the two-argument AddEffect with
    /// Collected, so the effect's data is loaded.
    /// </summary>
    void DebugWindow(int id)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("AddEffect");

        foreach (var prefab in prefabs)
        {
            if (GUILayout.Button(prefab.name))
            {
                AddEffect(prefab.name, EffectDisplayType.Collected);
            }
        }

        GUILayout.EndVertical();
    }

    #region API

    private void ClearMagnetTarget()
    {
        moveToPlayerEffect.ClearTarget();
    }

    /// <summary>
    ///  改变实例对应的效果提示图标
    /// </summary>
    /// <param name="type"></param>
    /// <param name="effectInstance"></param>
    private void UpdateView(EffectDisplayType type, BaseEffect effectInstance)
    {
        if (type == EffectDisplayType.None)
        {
            return;
        }

        if (CurrentDisplayEffect.IsTimeEnd)
        {
            // 立刻显示
        }
        else
        {
            // 等下显示
            // 如果相同的显示效果已经在显示，则不再push
            if (CurrentDisplayEffect.SourceModel == effectInstance.Model)
            {
                return;
            }

            pendingDisplayEffectList.Add(CurrentDisplayEffect.SourceModel);
        }

        CurrentDisplayEffect.ReplaceSource(effectInstance.Model);

        // 如果要显示的effect在pending列别中，则把它移除出来
        if (pendingDisplayEffectList.Contains(effectInstance.Model))
        {
            pendingDisplayEffectList.Remove(effectInstance.Model);
        }
    }

    /// <summary>
    /// Returns null for unknown names. Otherwise it pops the front pooled instance and activates
    /// it; with an empty pool it instantiates a new child of the manager that keeps the prefab's
    /// own active state and is not added to the pool until SetFreeInstance.
    /// </summary>
    private GameObject GetEffectInstance(string prefabName)
    {
        if (!itemEffectContainer.ContainsKey(prefabName))
        {
            return null;
        }

        var instanceList = itemEffectContainer[prefabName];

        // 如果预设实列队列存在，则出队列；
        if (instanceList.Count > 0)
        {
            var instance = instanceList[0];
            instanceList.RemoveAt(0);
            instance.SetActive(true);
            return instance;
        }

        var prefab = itemPrefabDictionary[prefabName];

        // 如果队列为空，则预设一个实列
        var newInstance = Instantiate(prefab);
        newInstance.transform.parent = this.transform;
        newInstance.transform.localPosition = Vector3.zero;
        newInstance.transform.localScale = Vector3.one;
        newInstance.transform.localRotation = Quaternion.identity;

        return newInstance;
    }
    /// <summary>
    /// 还原实列压进队列
    /// </summary>
    /// <param name="prefabName"></param>
    /// <param name="obj"></param>
    public void SetFreeInstance(string prefabName, GameObject obj)
    {
        if (!itemEffectContainer.ContainsKey(prefabName))
        {
            return;
        }

        var instanceList = itemEffectContainer[prefabName];
        obj.SetActive(false);

        instanceList.Add(obj);
    }

    /// <summary>
    /// Rejects every effect after victory; while the player is dead, accepts only names in
    /// DeadCanAddEffect; otherwise accepts all.
    /// </summary>
    public bool CheckStateValid(string effectName)
    {
        if(PlayerController.Instance.IsVictory)
        {
            return false;
        }

        if(PlayerController.Instance && PlayerController.Instance.IsDead)
        {
            foreach(var deadSafeEffect in DeadCanAddEffect)
            {
                if(deadSafeEffect == effectName)
                {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// 添加效果
    /// </summary>
    /// <param name="effectName"></param>
    /// <returns></returns>
    public BaseEffect AddEffect(string effectName, EffectDisplayType type, float duration)
    {
        if (!CheckStateValid(effectName))
            return null;

        if (!itemPrefabDictionary.ContainsKey(effectName))
        {
            return null;
        }

        var effectObj = GetEffectInstance(effectName);
        var effect = effectObj.GetComponent<BaseEffect>();
        if (effect == null)
        {
            Debug.Log("Invalid effect prefab");
            return null;
        }
        effect.ResetData();
        effect.EffectDuration = duration;

        if (enableDebug)
        {
            Debug.Log("Add item effect " + effect.EffectName);
        }

        effect.OnLoadData();

        // A combinable effect with a live entry of the same name is merged into the first entry:
        // the new instance goes back to the pool, and the old one skips its spline move and is
        // returned, so the caller gets the existing instance.
        if (nameDictionary.ContainsKey(effectName))
        {
            if (effect is IEffectCombinable && nameDictionary[effectName].Count > 0)
            {
                var oldEffect = nameDictionary[effectName][0];

                (oldEffect as IEffectCombinable).CombineEffect(effect);

                SetFreeInstance(effectName, effect.gameObject);

                oldEffect.DisableSplineMove = true;
                UpdateView(type, oldEffect);
                return oldEffect;
            }

            nameDictionary[effectName].Add(effect);
        }
        else
        {
            nameDictionary.Add(effectName, new List<BaseEffect> { effect });
        }

        // 检查特殊状态
        var state = effect as PlayerStateEffect;
        // Only one state effect with WillCancelOnSpecailState may be active; a new one removes the
        // previous one first.
        if (state && state.WillCancelOnSpecailState)
        {
            if (currentStateEffect != null)
            {
                RemoveEffect(currentStateEffect);
            }
            currentStateEffect = effect as PlayerStateEffect;
        }

        // From here the effect is ticked by Update until IsTimeEnd or a removal.
        updateList.Add(effect);

        if (effect.effectFx)
        {
            effectFxList.Add(effect.effectFx);
        }

        effect.OnAddEffect();

        if (effect.WillCancelOnSpecailState && !cancelableEffectList.Contains(effect))
        {
            cancelableEffectList.Add(effect);
        }

        UpdateView(type, effect);

        return effect;
    }

    /// <summary>
    /// 添加效果
    /// </summary>
    /// <param name="effectName"></param>
    /// <returns></returns>
    public BaseEffect AddEffect(string effectName, EffectDisplayType type = EffectDisplayType.None, bool force = false)
    {
        if(!CheckStateValid(effectName) && !force)
            return null;

        if (!itemPrefabDictionary.ContainsKey(effectName))
        {
            return null;
        }

        var effectObj = GetEffectInstance(effectName);
        var effect = effectObj.GetComponent<BaseEffect>();

        if (effect == null)
        {
            Debug.Log("Invalid effect prefab");
            return null;
        }
        effect.ResetData();

        // 加载期限数据
        if (type == EffectDisplayType.Collected)
        {
            effect.OnLoadData();
        }

        if (enableDebug)
        {
            Debug.Log("Add item effect " + effect.EffectName);
        }

        if (nameDictionary.ContainsKey(effectName))
        {
            if (effect is IEffectCombinable && nameDictionary[effectName].Count > 0)
            {
                var oldEffect = nameDictionary[effectName][0];

                (oldEffect as IEffectCombinable).CombineEffect(effect);

                SetFreeInstance(effectName, effect.gameObject);

                oldEffect.DisableSplineMove = true;
                UpdateView(type, oldEffect);
                return oldEffect;
            }

            nameDictionary[effectName].Add(effect);
        }
        else
        {
            nameDictionary.Add(effectName, new List<BaseEffect> { effect });
        }

        // 检查特殊状态
        var state = effect as PlayerStateEffect;
        if (state && state.WillCancelOnSpecailState)
        {
            if (currentStateEffect != null)
            {
                RemoveEffect(currentStateEffect);
            }
            currentStateEffect = effect as PlayerStateEffect;
        }

        updateList.Add(effect);

        if (effect.effectFx)
        {
            effectFxList.Add(effect.effectFx);
        }

        effect.OnAddEffect();

        if (effect.WillCancelOnSpecailState && !cancelableEffectList.Contains(effect))
        {
            cancelableEffectList.Add(effect);
        }

        UpdateView(type, effect);

        return effect;
    }

    /// <summary>
    /// Applies the same on/off setting to every active effect's particle system.
    /// </summary>
    public void SetEffectFxEnable(bool enable)
    {
        foreach(var fx in effectFxList)
        {
            ParticleSystemPlayHelper.PlayFx(fx, enable);
        }
    }

    /// <summary>
    /// 取消所有的道具效果
    /// </summary>
    public void CancelEffect()
    {
        foreach(var cancelableEffectItem in cancelableEffectList)
        {
            if (cancelableEffectItem == null)
                continue;

            RemoveEffect(cancelableEffectItem);
            updateList.Remove(cancelableEffectItem);
        }

        cancelableEffectList.Clear();
    }

    /// <summary>
    /// 移除效果
    /// </summary>
    /// <param name="effectObj"></param>
    /// <returns></returns>
    public bool RemoveEffect(BaseEffect effectObj)
    {
        // 移除该实例

        if (!nameDictionary.ContainsKey(effectObj.EffectName))
        {
            return false;
        }

        if (!nameDictionary[effectObj.EffectName].Contains(effectObj))
        {
            return false;
        }


        nameDictionary[effectObj.EffectName].Remove(effectObj);

        if (effectObj == currentStateEffect)
        {
            currentStateEffect = null;
        }

        effectObj.OnRemoveEffect();

        // 把界面中的状态去除
        if (CurrentDisplayEffect.SourceModel == effectObj.Model)
        {
            CurrentDisplayEffect.ReplaceSource(null);
        }

        if (BoughtEffect.SourceModel == effectObj.Model)
        {
            BoughtEffect.ReplaceSource(null);
        }

        effectFxList.Remove(effectObj.effectFx);

        if (enableDebug)
        {
            Debug.Log("Remove item effect " + effectObj.EffectName);
        }

        return true;
    }

    /// <summary>
    /// 移除效果
    /// </summary>
    /// <param name="effectName"></param>
    /// <returns></returns>
    public bool RemoveEffect(string effectName)
    {
        List<BaseEffect> removeList = null;

        if (nameDictionary.ContainsKey(effectName))
        {
            removeList = nameDictionary[effectName];

            nameDictionary.Remove(effectName);

            //clear update list
            for (int i = 0; i < removeList.Count; i++)
            {
                var removedEffect = removeList[i];

                updateList.Remove(removedEffect);
                effectFxList.Remove(removedEffect.effectFx);

                if (CurrentDisplayEffect.SourceModel == removedEffect.Model)
                {
                    CurrentDisplayEffect.ReplaceSource(null);
                }

                pendingList.Add(removedEffect);
            }

            //remove other
            foreach (var removeObj in pendingList)
            {
                removeList.Remove(removeObj);
                removeObj.OnRemoveEffect();
                if (removeObj == currentStateEffect)
                {
                    currentStateEffect = null;
                }
            }

            pendingList.Clear();

            return true;
        }

        return false;
    }

    /// <summary>
    /// 有无这个效果
    /// </summary>
    public bool HasEffect(string effectName)
    {
        foreach(var instance in updateList)
        {
            if(instance.EffectName == effectName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 主角死亡
    /// </summary>
    public void DeadRemove()
    {
        ClearMagnetTarget();

        var copyList = new List<BaseEffect>();
        var removeKeys = new List<string>();

        foreach (var pair in nameDictionary)
        {
            foreach (var instance in pair.Value)
            {
                if (!instance.IsDeadRemove) continue;

                copyList.Add(instance);
            }

            // 如果集合为空则移除它
            if (pair.Value.Count == 0)
            {
                removeKeys.Add(pair.Key);
            }
        }

        for (int i = 0; i < copyList.Count; i++)
        {
            RemoveEffect(copyList[i]);

            updateList.Remove(copyList[i]);
        }

        foreach (var key in removeKeys)
        {
            nameDictionary.Remove(key);
        }
    }
    #endregion
}
