/*
 * Pulls the object toward the player once its camera depth drops below moveDistance. Each frame it
 * advances a timer and lerps toward the player, and it stops once the timer passes duration.
 * Enabling the object restarts the movement.
 */
using UnityEngine;

/// <summary>
/// 天马冲刺动效
/// </summary>
public class AutoMove : MonoBehaviour
{
    public float moveDistance = 5f;
    public float duration = 3f;

    private Transform target;
    private Transform self;
    private float timer;
    private Vector3 viewPosition;
    private bool startMove;
    private Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
    }

    private void OnEnable()
    {
        if (PlayerController.Instance)
        {
            target = PlayerController.Instance.transform;
        }

        self = gameObject.transform;

        timer = 0;
        startMove = true;
    }

    void Update()
    {
        if (startMove == false) return;

        viewPosition = mainCamera.WorldToViewportPoint(self.position);
        if (viewPosition.z < moveDistance)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                startMove = false;
            }

            Debug.Log(gameObject.GetHashCode().ToString() + " == " + self.position);
            // Because each frame lerps from the current position, the approach speeds up, and the
            // object lands on the player when timer/duration reaches 1.
            self.position =  Vector3.Lerp(self.position, target.position, timer / duration);
        }
    }
}
