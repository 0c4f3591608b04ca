/*
 * Level-placed settings that the spawner reads to configure one enemy; a spline passed through
 * ISplineSetter is written into the shared InitConfig.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class EnemySpawnPoint : MonoBehaviour, ISplineSetter
{
	public EnemySpawner.EnemyType enemyType;
	public float enemyHP;
	public float enemyScore;
	public float feverEnergy;
	public bool canMove;
	public EenemySwitchDirection switchLane;
	public bool useDefaultHP;
	public InitConfig initConfig;
	public bool groupEnemy;
	
	public CurvySpline Spline { set { initConfig.curvySpline = value; } }
	
	internal bool triggered;

	void OnEnable()
	{
		// Cleared on enable so a re-enabled point can spawn again.
		triggered = false;
	}
}
