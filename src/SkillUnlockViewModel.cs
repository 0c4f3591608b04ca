/*
 * Feeds the skill unlock popup the name, description and icon of an ISkillModel, and is registered
 * under "SkillUnlockViewModel". PopSkillUnlockMessageBox stores the model and raises change for
 * every property at once.
 */
using UnityEngine;
using UnityEngine.UI;

using Gravity;
using Gravity.Diagnostics;
using Gravity.DataBinding;

using Gravity.DravoRo;

public class SkillUnlockViewModel : BindableMonoBehaviour
{
    private const string BindName = "SkillUnlockViewModel";

    private ISkillModel skillItem;

    #region 绑定字段
    /// <summary>
    /// These getters read skillItem directly, so they need PopSkillUnlockMessageBox to have set a
    /// model first.
    /// </summary>
    public string SkillDescName
    {
        get
        {
            return this.skillItem.SkillDescName;
        }
    }

    public string SkillDescInfo
    {
        get
        {
            return this.skillItem.SkillDescInfo;
        }
    }

    public string SkillIconName
    {
        get
        {
            return this.skillItem.SkillIconName;
        }
    }

    #endregion

    #region 绑定命令
    public ICommand ExitCommand { get; private set; }
    #endregion

    #region Unity周期
    void Start()
    {
        ExitCommand = new RelayCommand(ExitMessageBox);

        var BindingMgr = BindingManager.Instance;
        if (BindingMgr != null)
        {
            BindingMgr.AddSource(this, SkillUnlockViewModel.BindName);
        }
    }

    private void OnDestroy()
    {
        var BindingMgr = BindingManager.Instance;
        if (BindingMgr != null)
        {
            BindingMgr.RemoveSource(this);
        }
    }
    #endregion

    private void ExitMessageBox()
    {
    }


    /// <summary>
    /// 外部函数，替换技能解锁框的内容
    /// </summary>
    /// <param name="skillItem"></param>
    public void PopSkillUnlockMessageBox(ISkillModel skillItem)
    {
        // A null model is ignored, and the skill shown before stays in place.
        if (skillItem == null) return;
        this.skillItem = skillItem;
        // The properties have no setters, so this single notification is how bindings learn of the
        // new skill.
        this.NotifyAllPropertiesChanged();
    }
}
