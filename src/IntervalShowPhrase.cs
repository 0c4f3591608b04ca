/*
 * Alternately shows and hides targetObjects every delayTime seconds. On each toggle it writes into
 * target a phrase for the current character, picked by a weighted random draw. OnEnable hides the
 * objects and forces a fresh timer on the next Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Gravity.DravoRo;
/// <summary>
/// 间隔时间显示台词语
/// </summary>
public class IntervalShowPhrase : MonoBehaviour
{
    public GameObject[] targetObjects;
    /// <summary>
    /// 显示文本
    /// </summary>
    public Text target;

    public float delayTime = 3f;
    private Timer timer;
    private bool isInitTimer;
    private System.Random random;
    private bool targetActive;
    void Start()
    {
        int seed = Gravity.Utility.GenerateRandomInt32();
        random = new System.Random(seed);
        targetActive = false;
    }
    void OnEnable()
    {

        SetObjActive(false);

        isInitTimer = false;
    }
    private void Update()
    {
        // The timer is rebuilt after every toggle and after each enable, so each interval starts
        // counting from zero.
        if (!isInitTimer)
        {
            timer = new Timer(delayTime, false);
            isInitTimer = true;
        }
        timer.Update();
        if (timer.IsEnd)
        {
            targetActive = !targetActive;
            isInitTimer = false;
            SetObjActive(targetActive);
            // The phrase is rewritten on hides as well as shows.
            SetTextValue();
        }
    }

    private void SetObjActive(bool value)
    {
        foreach (var obj in targetObjects)
        {
            obj.SetActive(value);
        }

    }
    /// <summary>
    /// Does nothing when no character item is held or its type is None. Otherwise it draws an index
    /// from 0 to TotalWeight minus one and passes it to DrawItem to pick the phrase entry.
    /// </summary>
    void SetTextValue()
    {

        GameDataSet gameDataSet = GameDataSet.Instance;
        BagManager bagManager = BagManager.Instance;

        CharacterEnum cEnum = CharacterEnum.None;

        if (bagManager.CurrentCharacterItem != null)
        {
            cEnum = bagManager.CurrentCharacterItem.CharacterType;
        }
        if (cEnum == CharacterEnum.None)
        {
            return;
        }
        var item = gameDataSet.GetPhraseItem(cEnum);

        int index = random.Next(0, item.TotalWeight);

        CharacterPhraseItemData unit = item.DrawItem(index);
        target.text = unit.Phrase;
    }
}
