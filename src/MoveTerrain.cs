/*
 * A pooled piece of terrain whose movePivot slides forward from startPoint once the linked sensor
 * fires, at a fixed speed or at the player's speed, and stops after passing endPoint on z.
 * Movement pauses while the player is dead.
 */
using UnityEngine;
using FluffyUnderware.Curvy;

public class MoveTerrain : MonoBehaviour,IDynamicGroupElement,IRecyclableInstance
{
    public Transform startPoint;
    public Transform endPoint;
    public Transform movePivot;
    public SensorController sensor;
    public float moveSpeed;
    public bool followPlayer;
    private bool init;
    private bool enableMove;

    void Start()
    {
        init = true;
        movePivot.position = startPoint.position;
        sensor.TriggerEnter += TriggerEnter;
    }

    private void TriggerEnter(Collider obj)
    {
        // Any collider entering the sensor starts the movement; there is no tag check.
        enableMove = true;
    }

    void Update()
    {
        if( !enableMove || PlayerController.Instance.IsDead)
            return;
        var speed = moveSpeed;
        if( followPlayer )
        {
            speed = PlayerController.Instance.MoveSpeed;
        }
        movePivot.position += speed * movePivot.forward * Time.deltaTime;
        // The stop test uses z only, and the pivot can end past endPoint by up to one frame's
        // step.
        if( movePivot.position.z > endPoint.position.z )
        {
            enableMove = false;
        }
    }

    #region IRecyclableInstance implementation
    public void ActiveInstance()
    {
        // Before Start has run, reuse does nothing; Start itself places the pivot at startPoint.
        if( !init )
            return;
        movePivot.position = startPoint.position;
        enableMove = false;
    }

    public void DeActiveInstance()
    {
    }
    #endregion

    #region IDynamicGroupElement implementation
    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }
    public void Kill()
    {
        // Returns the object to the pool when a GameElementController exists; otherwise the object
        // is destroyed.
        if( GameElementController.Instance )
        {
            GameElementController.Instance.pool.SetFreeObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

    }
    #endregion

}
