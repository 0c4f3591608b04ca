/*
 * GetSafeArea yields the full screen in pixels. ApplySafeArea turns a pixel rectangle into
 * normalized anchors by dividing its corners by the screen size, sets those anchors on every
 * listed panel, and stores the rectangle in lastSafeArea.
 */
using UnityEngine;

/// <summary>
/// 安全区域设置 (刘海屏/全面屏(满足16：9)/非全面屏)
/// </summary>
public class SetCanvasBounds : MonoBehaviour
{
    public RectTransform[] panels;
    private Rect lastSafeArea = new Rect(0, 0, 0, 0);

    /// <summary>
    /// 获取匹配的安全区域
    /// </summary>
    /// <returns>Safe Area.</returns>
    private Rect GetSafeArea()
    {
        float x = 0.0f;
        float y = 0.0f;
        float wp = Screen.width;
        float hp = Screen.height;

        return new Rect(x, y, wp, hp);
    }

    void Start()
    {
    }

    /// <summary>
    /// 应用安全区域
    /// </summary>
    /// <param name="area">Area.</param>
    private void ApplySafeArea(Rect area)
    {
        // 获取面板的锚点
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        // For example, a 1920x1080 screen with area (0, 40, 1920, 1000) gives anchorMin (0, 0.037)
        // and anchorMax (1, 0.963).
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        // 循环遍历面板并应用锚点
        foreach (var panel in panels)
        {
            panel.anchorMin = anchorMin;
            panel.anchorMax = anchorMax;
        }

        lastSafeArea = area;
    }
}
