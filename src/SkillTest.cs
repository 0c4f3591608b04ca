/*
 * ISkill with a cooldown that counts up from zero. OnUpdate adds frame time only while unlocked,
 * SkillCanTake compares the elapsed time with CoolDownTime, and TakeSkill restarts the timer only
 * when the skill was ready.
 */
using UnityEngine;

public class SkillTest : ISkill
{
    private string skillName;
    private float currentTimer;
    private float coolDownTime;
    private bool isLocked;

    /// <summary>
    /// currentTimer starts at 0, so a new skill is ready only after more than coolDown seconds of
    /// unlocked updates.
    /// </summary>
    public SkillTest(string name, float coolDown, bool locked)
    {
        SkillName = name;
        CoolDownTime = coolDown;
        isLocked = locked;
    }

    public string SkillName
    {
        get { return skillName; }
        set { skillName = value; }
    }

    public float CurrentTimer
    {
        get { return currentTimer; }
        set { currentTimer = value; }
    }

    public float CoolDownTime
    {
        get { return coolDownTime; }
        set { coolDownTime = value; }
    }

    public bool TakeSkill()
    {
        if (!SkillCanTake)
        {
            return false;
        }

        currentTimer = 0.0f;
        return true;
    }

    public void OnUpdate()
    {
        if (IsLocked)
        {
            return;
        }

        currentTimer += Time.deltaTime;
    }

    public bool SkillCanTake
    {
        get
        {
            // Strict comparison: with a 2 second cooldown the skill becomes ready only once the
            // timer passes 2.0, not at exactly 2.0.
            return currentTimer > CoolDownTime;
        }
    }

    public bool IsLocked
    {
        get { return isLocked; }
        set
        {
            if (isLocked == value)
            {
                return;
            }

            isLocked = value;
        }
    }

    public float NormalizedCount
    {
        get
        {
            // Cooldown fill fraction, e.g. 1.5 of 3 seconds gives 0.5; it stays at 1 once the
            // timer passes the cooldown.
            return Mathf.Clamp01(currentTimer / CoolDownTime);
        }
    }
}
