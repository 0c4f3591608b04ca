/*
 * Moves a pet alongside PlayerController.Instance in two states. In Normal it steps through the
 * CharacterController each frame, copying the player's sideways movement. Once the player gets too
 * far ahead or above, Snap turns the controller off and blends the pet back to its starting offset
 * from the player over snapDuration, then returns to Normal.
 */
using UnityEngine;

public class PetMoveController : MonoBehaviour
{
    public enum MoveState
    {
        Normal   = 0,
        Snap     = 1,
    }

    public float maxDistance;

    public float snapDuration = 0.5f;

    public CharacterController characterController;

    private Timer snapTimer;
    private MoveState moveState;

    private Vector3 localPosition;
    private Vector3 lastPlayerPosition;

    private float moveSpeed;

    private void Start()
    {
        snapTimer = new Timer(snapDuration, false);
        localPosition = transform.localPosition;

        // Start needs PlayerController.Instance to exist, and the first frame's x change is
        // measured from this position.
        lastPlayerPosition = PlayerController.Instance.transform.position;

        moveSpeed = PlayerController.Instance.moveConfig.moveSpeed;
    }

    private void Update()
    {
        if (moveState == MoveState.Normal)
        {
            var diff = moveSpeed*PlayerController.Instance.transform.forward;
            diff.y = PlayerController.Instance.moveConfig.gravitySpeed;
            diff *= Time.deltaTime;

            var currPlayerWorldPosition = PlayerController.Instance.transform.position;
            // x is replaced by the player's actual x change since the last frame, not scaled by
            // deltaTime. For example, if the player's x goes from 2.0 to 2.3, the pet moves 0.3
            // sideways.
            diff.x = currPlayerWorldPosition.x - lastPlayerPosition.x;
            lastPlayerPosition = currPlayerWorldPosition;

            characterController.Move(diff);

            if (CheckDistance2Player())
            {
                ChangeState(MoveState.Snap);
            }
        }
        else
        {
            snapTimer.Update();

            // The localPosition captured in Start is used as an offset in the player's local
            // space, so the target follows the player while the snap runs.
            var worldPosition = PlayerController.Instance.transform.TransformPoint(localPosition);
            transform.position = Vector3.Lerp(transform.position, worldPosition, snapTimer.NormalizedTime);

            if (snapTimer.IsEnd)
            {
                ChangeState(MoveState.Normal);
            }
        }
    }

    private bool CheckDistance2Player()
    {
        // The check is one-sided: a pet ahead of or above the player never triggers it. For
        // example, with maxDistance 3, player z 10 and pet z 6.5, the gap is 3.5 > 3, so the pet
        // snaps.
        if (PlayerController.Instance.transform.position.z - transform.position.z > maxDistance)
        {
            return true;
        }

        if (PlayerController.Instance.transform.position.y - transform.position.y > maxDistance)
        {
            return true;
        }

        return false;
    }

    private void ChangeState(MoveState targetState)
    {
        if (moveState == targetState)
        {
            return;
        }

        moveState = targetState;

        if (moveState == MoveState.Snap)
        {
            // Disabled for the snap so the pet is placed by writing transform.position instead of
            // moving through Move.
            characterController.enabled = false;
            snapTimer.Reset();
        }
        else if (moveState == MoveState.Normal)
        {
            characterController.enabled = true;
        }
    }
}
