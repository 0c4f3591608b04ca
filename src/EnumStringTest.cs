/*
 * Adds a context menu entry that logs the string picked for the enum-backed field.
 */
using UnityEngine;

public class EnumStringTest : MonoBehaviour
{
  [EnumString(typeof(GuideStageType))]
  public string stepType;

  [ContextMenu("Log")]
  void Log()
  {
    Debug.Log(stepType);
  }
}
