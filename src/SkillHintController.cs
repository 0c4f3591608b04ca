/*
 * Shows a hint overlay when an active skill fires. LoadSkillResource picks the text, icon and
 * background sprites for a skill name. EnableSkillHint shows the root, restarts the hint
 * animation, hides disableTargets and plays audio, and DisableSkillHint reverses those steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillHintController : MonoBehaviour
{
	[System.Serializable]
	public class SkillNameConfig
	{
		public string skillName;

		public Sprite resource;

		public Sprite textResource;

		public Sprite bgResource;
	}

	public ParticleSystem fx;

	public GameObject rootNode;

	public Image skillName;

	public Image characterIcon;

	public Image bgImage;

	public SkillNameConfig[] skillNameConfigs;

	public Animator animator;

	public GameObject[] disableTargets;

	bool skillFxEnabled = false;

	float timer;


	static SkillHintController instance;

	public static SkillHintController Instance
	{
		get
		{
			if (!instance)
			{
				// FindObjectOfType runs again whenever the cached reference is missing, including
				// after OnDisable clears it.
				instance = FindObjectOfType<SkillHintController>();
			}
			return instance;
		}
	}

	void OnDisable()
	{
		instance = null;
	}

	void Start()
	{
		rootNode.SetActive(false);
	}

	void Update()
	{
		// Simulating with unscaled time keeps the particles moving even while Time.timeScale is
		// zero.
		if (fx && skillFxEnabled)
			fx.Simulate(Time.unscaledDeltaTime, true, false);
	}

	public void LoadSkillResource(string name)
	{
		// Every matching entry is applied, so with duplicate names the last one wins; with no
		// match the sprites stay unchanged.
		foreach (var item in skillNameConfigs)
		{
			if (item.skillName != name)
				continue;
			skillName.sprite = item.textResource;
			characterIcon.sprite = item.resource;
			bgImage.sprite = item.bgResource;
		}
	}

	public void EnableSkillHint()
	{
		rootNode.SetActive(true);
		if(fx)
			fx.Play();
		animator.Play("SkillHint", 0, 0);
		// Update(0) applies the first frame of the state at once rather than on the next animator
		// tick.
		animator.Update(0);
		skillFxEnabled = true;
		foreach (var item in disableTargets)
		{
			item.SetActive(false);
		}
		PlayerController.Instance.ResetAnimator(false);
		if(GameAudioManager.GetInstance())
			GameAudioManager.GetInstance().PlaySingleAudio(AudioName.InitiativeSkill);
	}

	public void DisableSkillHint()
	{
		rootNode.SetActive(false);
		animator.Play("Null", 0);
		skillFxEnabled = false;
		foreach (var item in disableTargets)
		{
			item.SetActive(true);
		}
		if (GameAudioManager.GetInstance())
			GameAudioManager.GetInstance().StopSingleAudio(AudioName.InitiativeSkill);
	}


}
