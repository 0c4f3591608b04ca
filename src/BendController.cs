// BendController: the curved-world look, where the track ahead bends down and sideways by the square of its
// distance from the camera. The shaders that draw it are not in the build, so UpdateShader keeps the bend
// here; TransformPoint tells where a world point shows when bent (enemies are spawned there).
using UnityEngine;

public class BendController : MonoBehaviour
{
    [SerializeField]
    private Transform pivot;
    // Bend per square unit of distance, animated by RenderController's bend animator.
    [SerializeField]
    private float horizontalBend;
    [SerializeField]
    private float verticalBend;

    private bool bendEnabled;
    private Vector3 origin;
    private Vector3 forward = Vector3.forward;
    private Vector3 offsetPerSqrDistance;

    public void EnableBend()
    {
        bendEnabled = true;
        UpdateShader();
    }

    public void DisableBend()
    {
        bendEnabled = false;
        UpdateShader();
    }

    public void UpdateShader()
    {
        var view = pivot ? pivot : transform;
        origin = view.position;
        forward = view.forward;
        offsetPerSqrDistance = bendEnabled ? view.right * horizontalBend + view.up * verticalBend : Vector3.zero;
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        float distance = Vector3.Dot(point - origin, forward);
        return point + offsetPerSqrDistance * distance * distance;
    }
}
