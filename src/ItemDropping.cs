/*
 * Moves a dropped item each frame by integrating its own velocity. Init launches it in a
 * randomized direction. Ground contacts switch it from Explode or Down into Bounce, where each
 * contact takes the next upSpeed entry as its vertical speed; once that list is spent it settles
 * into Roll. Update advances position, clamps x to range and y to zero or above, applies gravity,
 * optionally pulls x toward the player and spins rotatePivot.
 */
using UnityEngine;

public class ItemDropping : MonoBehaviour
{
    public enum MoveState
    {
        Explode,
        Down,
        Bounce,
        Roll,
    } 

    public float duration = 10;

    // Explode
    public Vector2 forwardAngle = new Vector2(-30, 30);
    public Vector2 horizontalAngle = new Vector2(-15, 15);
    public float linearForce = 2;
    public float linearForceRandom = 0.5f;
    public float gravity = -10;

    // Bounce
    public float horizontalAcceleration = -10;
    public float startAngle;
    public Vector2 range = new Vector2(-2.5f, 2.5f);
    public float[] upSpeed;
    public float moveSpeed = -5;
    public Vector2 animationSpeed = new Vector2(3, 10);
    public Transform rotatePivot;
    public bool enableClosePlayer;
    public float closeSpeed = 10;

    private Rigidbody rigidbody;
    
    private MoveState state;

    private Vector3 currentVelocity;

    public MoveState State
    {
        get { return state; }
        set
        {
            if( state == value )
                return;
            state = value;
        }
    }


    private int currentBounceCount;

    private float rotateSpeed;

    public void Init()
    {
        rotateSpeed = UnityEngine.Random.Range(animationSpeed.x, animationSpeed.y);
        currentBounceCount = 0;
        State = MoveState.Explode;
        rigidbody = GetComponent<Rigidbody>();
        SetRigidbodyKinematic(false);

        var force = linearForce + UnityEngine.Random.Range(-linearForceRandom, linearForceRandom);
        var forwardAngle = UnityEngine.Random.Range(this.forwardAngle.x, this.forwardAngle.y);
        var horizontalAngle = UnityEngine.Random.Range(this.horizontalAngle.x, this.horizontalAngle.y);

        // Tilts world up by the random angles (z from forwardAngle, x from horizontalAngle). The
        // result is a unit vector, so the launch speed equals force, e.g. 2 plus a random 0.3
        // gives a velocity of length 2.3.
        var rotation = Quaternion.Euler(horizontalAngle, 0, forwardAngle);
        var direction = rotation* Vector3.up;
        var velocity = direction * force;

        currentVelocity = velocity;
    }

    private void OnTriggerEnter(Collider other)
    {
        if( !other.CompareTag("Ground"))
            return;

        // The first ground contact from the air zeroes sideways drift and sets a constant z speed
        // of moveSpeed; falling through to the Bounce block below lets the same contact apply the
        // first bounce.
        if( State == MoveState.Explode || State == MoveState.Down )
        {
            State = MoveState.Bounce;
            currentVelocity.x = 0;
            currentVelocity.z = moveSpeed;
        }

        if( State == MoveState.Bounce )
        {
            // Example: upSpeed {6, 3} gives vertical speeds 6 and then 3 on the next two contacts,
            // and the third contact resets the count, enters Roll and stops vertical motion. An
            // empty upSpeed goes to Roll on the first contact.
            if( currentBounceCount < upSpeed.Length )
            {
                currentVelocity.y = upSpeed[currentBounceCount];
                ++currentBounceCount;
            }
            else
            {
                currentBounceCount = 0;
                State = MoveState.Roll;
                currentVelocity.y = 0;
            }
        }
    }
    void Update()
    {
        var pos = transform.position;
        var deltaPos = currentVelocity*Time.deltaTime;
        pos += deltaPos;
        // Reaching either side of range pins x and cancels sideways speed, so the item stops at
        // the edge instead of pressing against it.
        if( pos.x > range.y )
        {
            pos.x = range.y;
            currentVelocity.x = 0;
        }
        else if( pos.x < range.x )
        {
            pos.x = range.x;
            currentVelocity.x = 0;
        }
        // Keeps the item at or above y = 0 even if a frame's step overshoots the ground.
        pos.y = Mathf.Clamp(pos.y, 0, float.MaxValue);
        var horizontalSpeed = currentVelocity.x;

        // Gravity is added after the move, so this frame's step used the velocity from before it.
        currentVelocity += new Vector3(0, gravity, 0)*Time.deltaTime;

        if( enableClosePlayer )
        {
            // Lerp factor closeSpeed * deltaTime, e.g. 10 * 0.016 = 0.16, closes about 16% of the
            // x gap to the player per frame.
            pos.x = Mathf.Lerp(pos.x, PlayerController.Instance.transform.position.x, closeSpeed * Time.deltaTime);
        }
        transform.position = pos;
        rotatePivot.localRotation *= Quaternion.Euler(0, rotateSpeed * Time.deltaTime, 0);
    }

    public void SetRigidbodyKinematic(bool flag)
    {
    }
}
