/*
 * Sets an object into vertical oscillation about its starting height once a Player-tagged collider
 * enters the linked sensor, while it also drifts at moveSpeed on x and z. With ExecuteInEditMode
 * it also updates in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MoveItem : MonoBehaviour
{
    public SensorController sensor;
    public Vector3 moveSpeed;
    [Header("Positive value")]
    public float gravityAcceleration;
    public bool enableDebug;
    public int iterateNumber;
    private bool startMove;
    private Vector3 currentSpeed;

    private Transform cacheTransform;
    private float acceleration;

    private float centerLine;

    void Awake()
    {
        if( sensor )
        {
            sensor.TriggerEnter += StartMove;
        }
        startMove = false;
        cacheTransform = transform;
        // The oscillation centre is the height at Awake.
        centerLine = cacheTransform.position.y;
    }

    void Update()
    {
        Move();
    }

    private void StartMove(Collider obj)
    {
        if( !obj.CompareTag("Player"))
            return;
        currentSpeed = moveSpeed;
        startMove = true;
    }

    void Move()
    {
        if( !startMove )
            return;

        // Vertical speed swings between -moveSpeed.y and moveSpeed.y. Below the lower bound
        // gravityAcceleration pushes it up, and at or above the upper bound it pulls it down.
        if( currentSpeed.y < -moveSpeed.y )
        {
            acceleration = gravityAcceleration;
        }
        else if( currentSpeed.y >= moveSpeed.y )
        {
            acceleration = -gravityAcceleration;
        }
        var deltaPos = currentSpeed * Time.deltaTime;

        currentSpeed.y += acceleration * Time.deltaTime;

        var pos = cacheTransform.position + deltaPos;
        // Crossing centerLine snaps speed to the matching bound, e.g. with moveSpeed.y 2, a
        // downward crossing sets -2.
        if( cacheTransform.position.y > centerLine && pos.y < centerLine )
        {
            currentSpeed.y = -moveSpeed.y;
        }
        else if( cacheTransform.position.y < centerLine && pos.y > centerLine )
        {
            currentSpeed.y = moveSpeed.y;
        }
        cacheTransform.position = pos;
    }
}
