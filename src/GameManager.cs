/*
 * Handles the older HUD and scene flow. It writes HP, score, gold and combo labels as "Header:
 * value", shows and hides the pause menu, reloads the current scene, loads MainMenu, and forwards
 * revive requests to the player. Instance searches the scene at most once per enable cycle. The
 * static executed flag blocks repeated searches even when none was found, and OnDisable resets
 * both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	static GameManager instance=null;
	public GameObject pauseMenu;
	public Text hpText;
	public Text scoreText;
	public Text goldText;
	public Text comboText;
	public Text perfectComboText;


	const string hpHeader="HP: ";
	const string scoreHeader="Score: ";
	const string goldHeader = "Gold: ";
	const string comboHeader="Combo: ";
	const string perfectComboHeader = "PerfectCombo: ";
	static bool executed;
	void Awake()
	{
		// Time.timeScale is global and survives scene loads, so this makes each load of this scene
		// start at normal speed.
		Time.timeScale = 1;
		
	}

	void OnDisable()
	{
		executed = false;
		instance = null;
	}

	public static GameManager Instance
	{
		get
		{
			if(!instance&&!executed)
			{
				// Runs only on the first access after startup or after OnDisable. A miss is logged
				// once, and later calls return null without searching again.
				instance = (GameManager)FindObjectOfType(typeof(GameManager));
				executed = true;
				if(!instance)
				{
					Debug.Log("Can not find GameManager instance");
				}
			}
			return instance;
		}
	}
	

	public void ResetGame()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void PauseGame()
	{
		pauseMenu.SetActive(true);
		// The menu is shown before the level state machine switches to PauseState.
		LevelStateMachine.GetInstance().ChangeState("PauseState");
	}

	public void ResumeGame()
	{
		// Hides the menu without changing the level state.
		pauseMenu.SetActive(false);
	}

	public void ToMainMenu()
	{
		SceneManager.LoadScene("MainMenu");
	}

	public void Revive()
	{
		if(PlayerController.Instance){
			PlayerController.Instance.Revive();
		}
	}

	public void UpdateHpText(int hp)
	{
		// A label left unassigned is skipped. Otherwise, hp 25 becomes "HP: 25".
		if(hpText==null)
			return;
		
		hpText.text = hpHeader + hp.ToString();
	}

	public void UpdateScoreText(int score)
	{
		if(scoreText==null)
			return;
		
		scoreText.text = scoreHeader + score.ToString();
	}

	public void UpdateGoldText(int goldNumber)
	{
		if(goldText==null)
			return;
		
		goldText.text = goldHeader + goldNumber.ToString();
	}

	public void UpdateComboText(int comboNumber)
	{
		if(comboText == null)
			return;
		
		comboText.text = comboHeader + comboNumber.ToString();
	}

	public void UpdatePerfectComboText(int perfectComboNumber)
	{
		if(perfectComboText == null)
			return;
		
		perfectComboText.text = perfectComboHeader + perfectComboNumber.ToString();
	}
}
