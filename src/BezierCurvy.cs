/*
 * Draws a green cubic Bezier curve in the Scene view from source to target, sampled at 100 points,
 * along with lines for both handles. Handles are offsets: the curve leaves source heading toward
 * source+handleIn and comes into target from target+handleOut.
 */
using UnityEngine;

/// <summary>
/// 贝赛尔曲线
/// </summary>
public class BezierCurvy : MonoBehaviour
{
    public Vector3 handleIn;         // 反向句柄
    public Vector3 handleOut;        // 正向句柄
    public Transform target;         // 目标Transform
    public Transform source;         // 当前Tranform

    private void OnDrawGizmos()
    {
        if (target == null || source == null)
        {
            return;
        }

        Vector3 lastPosition = source.position;
        Gizmos.color = Color.green;
        // The loop starts at i=1 because lastPosition already holds the t=0 point, the source;
        // i=100 gives t=1, which is the target.
        for (float i = 1f; i <= 100f; i += 1f)
        {
            float t = i / 100f;
            Vector3 nextPosition =
                Bezier(source.position + handleIn, source.position, target.position, target.position + handleOut, t);

            Gizmos.DrawLine(lastPosition, nextPosition);
            Gizmos.DrawLine(source.position, source.position + handleIn);
            Gizmos.DrawLine(target.position, target.position + handleOut);
            lastPosition = nextPosition;
        }
    }

    /// <summary>
    /// 计算三次贝赛尔曲线上的点
    /// </summary>
    /// <param name="T0">P0的切线上的一点</param>
    /// <param name="P0">贝赛尔曲线 P0点</param>
    /// <param name="P1">贝赛尔曲线 P1点</param>
    /// <param name="T1">P1的切线上的一点</param>
    /// <param name="f">百分比</param>
    /// <returns>贝赛尔曲线上的点</returns>
    public static Vector3 Bezier(Vector3 T0, Vector3 P0, Vector3 P1, Vector3 T1, float f)
    {
        // 依次为 F3, F2, F1, F0
        double f3 = +3;
        // These constants are the fixed coefficients of the cubic's power form, with control
        // points taken in the order P0, T0, T1, P1.
        double f2 = -3;
        double f1 = +3;

        double f6 = -6;
        double f5 = +3;

        double f4 = -3;
        double f7 = +3;

        // The t³ term is -P0+3T0-3T1+P1, the t² term is 3P0-6T0+3T1, the t term is -3P0+3T0, and
        // the constant is P0.
        double xF3 = -P0.x + f3 * T0.x + f2 * T1.x + P1.x;
        double xF2 = f1 * P0.x + f6 * T0.x + f5 * T1.x;
        double xF1 = f4 * P0.x + f7 * T0.x;
        double xF0 = P0.x;

        double yF3 = -P0.y + f3 * T0.y + f2 * T1.y + P1.y;
        double yF2 = f1 * P0.y + f6 * T0.y + f5 * T1.y;
        double yF1 = f4 * P0.y + f7 * T0.y;
        double yF0 = P0.y;

        double zF3 = -P0.z + f3 * T0.z + f2 * T1.z + P1.z;
        double zF2 = f1 * P0.z + f6 * T0.z + f5 * T1.z;
        double zF1 = f4 * P0.z + f7 * T0.z;
        double zF0 = P0.z;

        // Horner form ((a·f+b)·f+c)·f+d. For example, in 1D with P0=0, T0=1, T1=2 and P1=3 the
        // coefficients are 0, 0, 3, 0, so f=0.5 gives 1.5.
        float xPos = (float)((((xF3 * f + xF2) * f + xF1) * f + xF0));
        float yPos = (float)((((yF3 * f + yF2) * f + yF1) * f + yF0));
        float zPos = (float)((((zF3 * f + zF2) * f + zF1) * f + zF0));

        return new Vector3(xPos, yPos, zPos);
    }
}
