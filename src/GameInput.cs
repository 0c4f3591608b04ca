/*
 * Turns keyboard or gamepad axes and buttons plus touch gestures into one set of bit-flag virtual
 * buttons, which other code polls through the static Instance. Each Update copies the previous
 * frame's axis and button bits and rebuilds them from inputConfigs. TouchInput events set gesture
 * bits, which stay until the next LateUpdate shifts and clears them. IsButtonDown reports a rising
 * edge from either source, and EnableInput gates both the setting of bits and the reading of them.
 */
using UnityEngine;

public class GameInput : MonoBehaviour
{
  /// <summary>
  /// Each entry maps one axis or button, one touch gesture, or both, to a VirtualButton. Several
  /// entries may target the same button.
  /// </summary>
  public GameInput.InputConfig[] inputConfigs;
  public TouchInput touchInput;
  /// <summary>
  /// Bit sets with one bit per VirtualButton. The last* fields hold the previous frame's value so
  /// IsButtonDown can detect presses that have just started.
  /// </summary>
  private GameInput.VirtualButton currentButtonState;
  private GameInput.VirtualButton lastButtonState;
  private GameInput.VirtualButton currentSwipeState;
  private GameInput.VirtualButton lastSwipeState;
  [SerializeField]
  private bool enableInput;
  private static GameInput instance;
  public bool enableDebug;

  public bool EnableInput
  {
    get
    {
      return this.enableInput;
    }
    set
    {
      this.enableInput = value;
    }
  }

  public static GameInput Instance
  {
    get
    {
      // Unity's bool conversion treats a destroyed component as missing. After OnDisable clears
      // the field, the next access searches the scene again and logs if no instance exists.
      if (!(bool) ((Object) GameInput.instance))
      {
        GameInput.instance = Object.FindObjectOfType(typeof (GameInput)) as GameInput;
        if (!(bool) ((Object) GameInput.instance))
          Debug.Log((object) "Can not find GameInput instance");
      }
      return GameInput.instance;
    }
  }

  private void OnDisable()
  {
    GameInput.instance = (GameInput) null;
  }

  private void Awake()
  {
    // Handlers are subscribed here and removed in OnDestroy. The removal matches because delegate
    // removal compares target and method.
    GameInput.instance = this;
    this.touchInput.OnSwipe += new System.Action<TouchInput.SwipeDirection>(this.HandleSwipe);
    this.touchInput.OnDoubleTap += new System.Action(this.HandleDoubleTap);
    this.touchInput.OnSingleTap += new System.Action(this.HandleSingleTap);
  }

  private void OnDestroy()
  {
    this.touchInput.OnSwipe -= new System.Action<TouchInput.SwipeDirection>(this.HandleSwipe);
    this.touchInput.OnDoubleTap -= new System.Action(this.HandleDoubleTap);
    this.touchInput.OnSingleTap -= new System.Action(this.HandleSingleTap);
  }

  private void Update()
  {
    // Example: holding a key mapped to Left gives lastButtonState None and currentButtonState Left
    // on the first frame. IsButtonDown(Left) is therefore true once, then false while the key
    // stays held.
    this.lastButtonState = this.currentButtonState;
    this.currentButtonState = GameInput.VirtualButton.None;
    foreach (GameInput.InputConfig inputConfig in this.inputConfigs)
    {
      if (inputConfig.axisInput == GameInput.AxisInput.Negative || inputConfig.axisInput == GameInput.AxisInput.Positive)
      {
        float axisRaw = Input.GetAxisRaw(inputConfig.axisName);
        // Negative fires only for a raw value below zero and Positive only for one above zero, so
        // one axis can drive two buttons, such as Left and Right.
        if (inputConfig.axisInput == GameInput.AxisInput.Negative && (double) axisRaw < 0.0 || inputConfig.axisInput == GameInput.AxisInput.Positive && (double) axisRaw > 0.0)
          this.SetButton(inputConfig.input, true, ref this.currentButtonState);
      }
      if (inputConfig.axisInput == GameInput.AxisInput.Button && Input.GetButton(inputConfig.axisName))
        this.SetButton(inputConfig.input, true, ref this.currentButtonState);
    }
  }

  private void LateUpdate()
  {
    // Runs after every Update, so gesture bits set earlier in the frame stay readable through
    // IsButtonDown until this point. They then become the "last" state for one frame.
    this.lastSwipeState = this.currentSwipeState;
    this.currentSwipeState = GameInput.VirtualButton.None;
  }

  private void SetButton(GameInput.VirtualButton button, bool pressed, ref GameInput.VirtualButton state)
  {
    // While input is disabled no bit is set, so the states fall back to None within a frame.
    if (!this.enableInput)
      return;
    // Example of clearing Up (4) from Left|Up (5): 5 & ~4 = 1, which leaves only Left.
    if (pressed)
      state |= button;
    else
      state = (GameInput.VirtualButton) ((int) state & (int) ~button);
  }

  public bool IsButtonDown(GameInput.VirtualButton button)
  {
    // The axis and button edge is checked first. If it misses, the gesture state is tested the
    // same way, so either source can report the press.
    if (!this.enableInput)
      return false;
    if ((this.lastButtonState & button) == GameInput.VirtualButton.None && (this.currentButtonState & button) != GameInput.VirtualButton.None)
      return true;
    if ((this.lastSwipeState & button) == GameInput.VirtualButton.None)
      return (this.currentSwipeState & button) != GameInput.VirtualButton.None;
    return false;
  }

  private void HandleSwipe(TouchInput.SwipeDirection direction)
  {
    GameInput.SwipeInput swipeInput = this.ConvertToSwipeInput(direction);
    foreach (GameInput.InputConfig inputConfig in this.inputConfigs)
    {
      // The None check keeps configs that have no gesture from matching a swipe that converted to
      // None.
      if (inputConfig.swipeInput != GameInput.SwipeInput.None && inputConfig.swipeInput == swipeInput)
        this.SetButton(inputConfig.input, true, ref this.currentSwipeState);
    }
  }

  private void HandleSingleTap()
  {
    foreach (GameInput.InputConfig inputConfig in this.inputConfigs)
    {
      if (inputConfig.swipeInput == GameInput.SwipeInput.SingleTap)
        this.SetButton(inputConfig.input, true, ref this.currentSwipeState);
    }
  }

  private void HandleDoubleTap()
  {
    foreach (GameInput.InputConfig inputConfig in this.inputConfigs)
    {
      if (inputConfig.swipeInput == GameInput.SwipeInput.DoubleTap)
        this.SetButton(inputConfig.input, true, ref this.currentSwipeState);
    }
  }

  private GameInput.SwipeInput ConvertToSwipeInput(TouchInput.SwipeDirection direction)
  {
    GameInput.SwipeInput swipeInput = GameInput.SwipeInput.None;
    switch (direction)
    {
      case TouchInput.SwipeDirection.Up:
        swipeInput = GameInput.SwipeInput.SwipeUp;
        break;
      case TouchInput.SwipeDirection.Down:
        swipeInput = GameInput.SwipeInput.SwipeDown;
        break;
      case TouchInput.SwipeDirection.Left:
        swipeInput = GameInput.SwipeInput.SwipeLeft;
        break;
      case TouchInput.SwipeDirection.Right:
        swipeInput = GameInput.SwipeInput.SwipeRight;
        break;
      case TouchInput.SwipeDirection.None:
        swipeInput = GameInput.SwipeInput.None;
        break;
      default:
        // Unknown directions are logged and return None, which HandleSwipe then matches with
        // nothing.
        Debug.LogError((object) ("Unhandled swipe direction " + (object) direction));
        break;
    }
    return swipeInput;
  }

  /// <summary>
  /// Values are powers of two, so several held buttons combine in one int through bitwise OR.
  /// </summary>
  [System.Flags]
  public enum VirtualButton
  {
    None = 0,
    Left = 1,
    Right = 2,
    Up = 4,
    Down = 8,
    Bomb = 16,
    Skill = 32,
    SingleTap = 64,
  }

  public enum AxisInput
  {
    /// <summary>
    /// Entries with AxisInput None contribute only through their swipeInput.
    /// </summary>
    None,
    Negative,
    Positive,
    Button,
  }

  public enum SwipeInput
  {
    None,
    SwipeUp,
    SwipeDown,
    SwipeLeft,
    SwipeRight,
    SingleTap,
    DoubleTap,
  }

  [System.Serializable]
  public class InputConfig
  {
    public GameInput.VirtualButton input;
    public GameInput.AxisInput axisInput;
    public string axisName;
    public GameInput.SwipeInput swipeInput;
  }
}
