/*
 * Each LateUpdate eases this object toward target by roughly deltaTime times the speed per frame.
 * The y axis is recomputed with verticalMoveSpeed after the full-vector lerp.
 */
using UnityEngine;

public class ArtCameraController : MonoBehaviour
{
    public Transform target;

    public float horizontalMoveSpeed = 1f;
    public float verticalMoveSpeed = 1f;

    void LateUpdate()
    {
        Vector3 targetPos = target.position;
        Vector3 newPos = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * horizontalMoveSpeed);
        newPos.y = Mathf.Lerp(transform.position.y, targetPos.y, Time.deltaTime * verticalMoveSpeed);

        transform.position = newPos;
    }
}
