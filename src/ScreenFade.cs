using UnityEngine;

/// <summary>
/// 场景切换黑屏
/// </summary>
public class ScreenFade : MonoBehaviour
{
    public float fadeDuration = 3;
    public Animator animator;

    private float timer;
    // Use this for initialization
    void Start()
    {
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        // The object removes itself once fadeDuration seconds have passed; this uses scaled time,
        // so a timeScale of 0 stops it.
        if (timer > fadeDuration)
            Destroy(gameObject);

    }
}
