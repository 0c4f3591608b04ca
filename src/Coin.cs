/*
 * Runs one pooled coin. Awake caches the child Animator and the main camera. Init turns the glow
 * off and sets the spin phase from loopOffset; CoinSpawner sets loopOffset and calls Init again
 * each time it reuses the coin. Each frame the glow shows only while the coin is within
 * fxVisibleDistance of the camera. When a Player-tagged collider touches it, the coin plays a
 * collect effect, goes back to the pool and adds its value as gold.
 */
using UnityEngine;
using Gravity.DravoRo;

public class Coin : MonoBehaviour {
    public GameObject glowFx;
    public GameObject collectFxPrefab;
    public float fxVisibleDistance = 10f;

    public int value=1;

    public bool enableDebug;

	internal float loopOffset;

	Animator animator;

	Camera mainCamera;

    // Use this for initialization
    void Awake() {
		this.animator = GetComponentInChildren<Animator>();
		this.mainCamera = Camera.main;
        this.Init();
	}

    // Update is called once per frame
    void Update() {
        if (this.glowFx == null)
        {
            return;
        }

        // A viewport point's z is the distance in world units in front of the camera. With
        // fxVisibleDistance 10, a coin 12 units ahead hides its glow.
        float distance = this.mainCamera.WorldToViewportPoint(this.transform.position).z;

        if (distance > this.fxVisibleDistance)
        {
            this.glowFx.SetActive(false);
        }
        else
        {
            this.glowFx.SetActive(true);
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (enableDebug)
        {
            Debug.Log("Coin collide with " + other.name, other.gameObject);
        }


        if (other.CompareTag("Player"))
        {
            if (this.collectFxPrefab != null)
            {
                ParticlePool.Instance.CreateFx(this.collectFxPrefab, this.transform.position, this.transform.rotation);
            }

			// The coin is returned to the spawner's pool; the gold update below still runs on
			// this object.
			this.Kill();
            if (GameData.Instance)
            {
                GameData.Instance.GoldNumber += GameData.CalculateFloatGold(this.value);
            }
        }


    }

    public void Init()
    {
        if (glowFx)
        {
            glowFx.SetActive(false);
        }

        if (animator)
        {
            // loopOffset is normalized time, so 0.25 starts a quarter of the way through the loop.
            // Update(0) applies that pose now rather than on the next frame.
            animator.Play("Rotation", 0, this.loopOffset);
            animator.Update(0);
        }

    }

    void Kill()
    {
        CoinSpawner.Instance.RecycleCoin(gameObject);
    }
}
