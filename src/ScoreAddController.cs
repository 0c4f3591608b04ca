// ScoreAddController: the HUD's short pop-ups: "+N" for score and coins gained, the bigger coin pop-up of a
// bow-mode reward, an enemy knocked away, and the critical-hit and miss marks. Each pop-up is a copy of its
// prefab under popupParent, gone after popupDuration; a mark is shown again for popupDuration.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreAddController : MonoBehaviour
{
    [SerializeField]
    private Transform popupParent;
    [SerializeField]
    private Text scoreItemPrefab;
    [SerializeField]
    private Text coinItemPrefab;
    [SerializeField]
    private Text popCoinItemPrefab;
    [SerializeField]
    private Text knockItemPrefab;
    [SerializeField]
    private GameObject criticalItem;
    [SerializeField]
    private GameObject missItem;
    [SerializeField]
    private float popupDuration = 1f;

    private static ScoreAddController instance;

    public static ScoreAddController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ScoreAddController)) as ScoreAddController;
                if (!instance)
                    Debug.Log("Can not find ScoreAddController instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void AddScoreItem(int score)
    {
        AddScoreItem(score, string.Format("+{0}", score));
    }

    public void AddScoreItem(int score, string text)
    {
        StartCoroutine(Pop(scoreItemPrefab, text));
    }

    public void AddCoinItem(int coin)
    {
        StartCoroutine(Pop(coinItemPrefab, string.Format("+{0}", coin)));
    }

    public void PopCoinItem(int coin)
    {
        StartCoroutine(Pop(popCoinItemPrefab, string.Format("+{0}", coin)));
    }

    /// <summary>
    /// The pop-up of an enemy knocked away, with the score it brings.
    /// </summary>
    public void PlayKnockAnimation(float score)
    {
        StartCoroutine(Pop(knockItemPrefab, string.Format("+{0}", score)));
    }

    public void EnableCriticalItem()
    {
        StartCoroutine(Show(criticalItem));
    }

    public void EnableMissItem()
    {
        StartCoroutine(Show(missItem));
    }

    /// <summary>
    /// Nothing shows without a prefab.
    /// </summary>
    IEnumerator Pop(Text prefab, string text)
    {
        if (!prefab)
            yield break;
        var item = Instantiate(prefab);
        item.transform.SetParent(popupParent, false);
        item.text = text;
        yield return new WaitForSeconds(popupDuration);
        Destroy(item.gameObject);
    }

    IEnumerator Show(GameObject item)
    {
        if (!item)
            yield break;
        item.SetActive(false);
        item.SetActive(true);
        yield return new WaitForSeconds(popupDuration);
        item.SetActive(false);
    }
}
