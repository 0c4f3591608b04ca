/*
 * Bindable view model holding the tutorial and input hint flags. Each setter raises change
 * notifications through SetProperty. Start registers it with BindingManager under BindName, and
 * OnDestroy removes it. A static Instance is set in Awake and cleared in OnDisable, and the getter
 * searches the scene when it is empty. EnableHuntTapHint also drives the screen-effect animator
 * directly.
 */
using UnityEngine;
using Gravity.DataBinding;

public class InputGuiderHint : BindableMonoBehaviour
{
    static readonly string BindName = "InputGuiderHint";

    bool enableLeftHint;

    bool enableRightHint;

    bool enableUpHint;

    bool enableDownHint;

    bool enableDoubleTapHint;

    bool enableSingleTapHint;

    bool enableTapBombHint;

    /// <summary>
    /// Only on an actual change, this plays "RedScreenLoop" or "Null" on layer 0 of the
    /// screen-effect animator. Animator.Update(0) applies the new state immediately instead of on
    /// the next frame. If the GUI instance or its animator is missing, only the flag changes.
    /// </summary>
    public bool EnableHuntTapHint
    {
        get { return enableHuntTapHint; }
        set {
            if (!this.SetProperty(ref this.enableHuntTapHint, value))
                return;

            var animator = GameGUIInstance.Instance? GameGUIInstance.Instance.screenEffect : null;
            if (animator == null)
                return;

            if (this.enableHuntTapHint)
            {
                animator.Play("RedScreenLoop", 0);
            }
            else
            {
                animator.Play("Null", 0);
            }
            animator.Update(0);
        }
    }

    string hintDesc;

    bool enableDesc;

    bool enableSkillHint;

    bool enableTutorialHintDesc;

    bool takeWeaponSkillHint;

    bool enableWeaponHint;

    bool enableHuntTapHint;

    /// <summary>
    /// Commands are assigned from outside through the public properties and exposed to bindings.
    /// </summary>
    RelayCommand takeSkillCommand;

    RelayCommand exitTutorialCommand;

    public bool EnableTutorialHintDesc
    {
        get { return enableTutorialHintDesc; }
        set { SetProperty(ref enableTutorialHintDesc, value); }

    }

    public RelayCommand ExitTutorialCommand
    {
        get { return exitTutorialCommand; }
        set { this.SetProperty(ref this.exitTutorialCommand, value); }
    }

    public RelayCommand TakeSkillCommand
    {
        get { return takeSkillCommand; }
        set { this.SetProperty(ref this.takeSkillCommand, value); }
    }

    public bool EnableSkillHint
    {
        get { return this.enableSkillHint; }
        set { this.SetProperty(ref this.enableSkillHint, value); }
    }

    public bool EnableDesc
    {
        get { return this.enableDesc; }
        set { this.SetProperty(ref this.enableDesc, value); }
    }

    public string HintDesc
    {
        get { return this.hintDesc; }
        set { this.SetProperty(ref this.hintDesc, value); }
    }
   

    public bool EnableDoubleTapHint
    {
        get { return enableDoubleTapHint; }
        set { this.SetProperty(ref this.enableDoubleTapHint, value); }
    }

    public bool EnableTapBombHint
    {
        get { return enableTapBombHint; }
        set { this.SetProperty(ref this.enableTapBombHint, value); }
    }

    public bool EnableSingleTapHint
    {
        get { return enableSingleTapHint; }
        set { this.SetProperty(ref this.enableSingleTapHint, value); }
    }

    public bool EnableDownHint
    {
        get { return enableDownHint; }
        set { this.SetProperty(ref this.enableDownHint, value); }
    }

    public bool EnableUpHint
    {
        get { return enableUpHint; }
        set { this.SetProperty(ref this.enableUpHint, value); }
    }

    public bool EnableRightHint
    {
        get { return enableRightHint; }
        set { this.SetProperty(ref this.enableRightHint, value); }
    }

    public bool EnableLeftHint
    {
        get { return enableLeftHint; }
        set { this.SetProperty(ref this.enableLeftHint, value); }
    }

    public bool TakeWeaponSkillHint
    {
        get
        {
            return this.takeWeaponSkillHint;
        }
        set
        {
            this.SetProperty(ref this.takeWeaponSkillHint, value);
        }
    }

    public bool EnableWeaponHint
    {
        get { return this.enableWeaponHint; }
        set { this.SetProperty(ref this.enableWeaponHint, value); }
    }

    private static InputGuiderHint instance;
    /// <summary>
    /// The check uses Unity's object truthiness, so a destroyed instance also triggers a fresh
    /// FindObjectOfType, which only returns active objects.
    /// </summary>
    public static InputGuiderHint Instance
    {
        get {
            if (!instance)
            {
                instance = FindObjectOfType<InputGuiderHint>();
            }
            
            return instance;
        }
    }
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Clearing on disable means the next Instance access searches the scene again.
    /// </summary>
    void OnDisable()
    {
        instance = null;
    }

    void Start()
    {
        var bindingManager = BindingManager.Instance;
        bindingManager.AddSource(this, BindName);
    }
    void OnDestroy()
    {
        var bindingManager = BindingManager.Instance;
        bindingManager.RemoveSource(this);
    }
}
