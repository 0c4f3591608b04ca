/*
 * Plays a wave that steps along negative z by showing a cycle of model items one after another,
 * each itemDistance further on. Awake hides every item and queues them. Init hides any shown
 * items, places the front item at the start position and creates a timer of itemDistance /
 * moveSpeed seconds per step. In Update, each time the timer ends, the front item is taken from
 * the queue, placed one step further and put back at the end, so items are reused in turn. The
 * attack box follows the current position, and the wave goes back to its owner or is destroyed
 * when its life runs out or it takes damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossWaveBullet : MonoBehaviour, IDynamicGroupElement, IDamageable
{
    #region Public Variables

    public BulletModelItem[] bulletItems;
    public float itemDistance = 0.5f; // 多少米一個
    public float fxPoint;
    public float moveSpeed = 10.0f; // 一秒幾米
    public AttackBox attackBox;
    public float maxLifeTime;

    #endregion

    #region Private Variables

    Queue<BulletModelItem> bulletItemsContainer;
    Timer moveNextItemTimer;
    IBulletContainer owner;
    GameObject prefab;
    Vector3 currentPosition;
    /// <summary>
    /// Makes the current item's effect play once per step; it is cleared whenever a new item is
    /// placed.
    /// </summary>
    bool fxEnabled;
    float lifeTimer;
    BulletModelItem currentItem;
    
    #endregion

    #region UnityCallback

    private void Awake()
    {
        bulletItemsContainer = new Queue<BulletModelItem>();
        foreach (var item in bulletItems)
        {
            item.model.gameObject.SetActive(false);
            bulletItemsContainer.Enqueue(item);
        }
    }

    private void Update()
    {
        lifeTimer -= Time.deltaTime;
        
        if (lifeTimer < 0)
        {
            Kill();
            return;
        }
        
        moveNextItemTimer.Update();

        if (!fxEnabled && moveNextItemTimer.Exceed(fxPoint))
        {
            fxEnabled = true;
            var fx = currentItem.fx;
            fx.transform.position = currentPosition;
            ParticleSystemPlayHelper.PlayFx(fx);
        }

        // The attack box moves to the current item only once the step timer has passed half its
        // length.
        if (moveNextItemTimer.NormalizedExceed(0.5f))
        {
            attackBox.transform.position = currentPosition;
        }

        if (moveNextItemTimer.IsEnd)
        {
            moveNextItemTimer.Reset();
            // Each step advances itemDistance along negative z; with 0.5 and moveSpeed 10 a step
            // lasts 0.05 s, giving 10 units per second.
            currentPosition.z -= itemDistance;
            currentItem = bulletItemsContainer.Dequeue();
            currentItem.model.gameObject.SetActive(true);
            currentItem.animator.SetTrigger("MoveOut");
            currentItem.model.position = currentPosition;
            fxEnabled = false;
            // Requeued at once, so when steps outnumber items the oldest shown item is moved
            // forward again instead of a new one appearing.
            bulletItemsContainer.Enqueue(currentItem);
        }
    }

    #endregion

    #region PublicMethod

    public void Init(Vector3 position, IBulletContainer container, GameObject sourcePrefab)
    {
        // Hides items still shown from an earlier use, since the object can come back from its
        // owner through RecycleBullet.
        foreach (var item in bulletItemsContainer)
        {
            if (!item.model.gameObject.activeSelf)
                continue;
            item.model.gameObject.SetActive(false);
        }
        
        // The queue keeps its rotation between uses, so the first item shown is whichever is at
        // the front, not necessarily bulletItems[0].
        currentItem = bulletItemsContainer.Dequeue();
        currentItem.model.gameObject.SetActive(true);
        currentItem.animator.SetTrigger("MoveOut");
        currentItem.model.position = position;

        currentPosition = position;
        bulletItemsContainer.Enqueue(currentItem);
        
        moveNextItemTimer = new Timer(itemDistance / moveSpeed);

        owner = container;
        prefab = sourcePrefab;
        fxEnabled = false;

        currentItem.fx.transform.position = currentPosition; 
        
        lifeTimer = maxLifeTime;
    }

    public void Kill()
    {
        if (owner != null)
            owner.RecycleBullet(gameObject, prefab);
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Any damage removes the wave and reports success.
    /// </summary>
    public bool Damage(DamageArgs args)
    {
        Kill();
        return true;
    }

    #endregion
    
    /// <summary>
    /// One visual step of the wave: the model placed at the step position, its animator sent the
    /// MoveOut trigger, and its effect.
    /// </summary>
    [System.Serializable]
    public class BulletModelItem
    {
        public Animator animator;
        public Transform model;
        public ParticleSystem fx;

        public void SetPosition(Vector3 position)
        {
            model.position = position;
        }
    }
}
