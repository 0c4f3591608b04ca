/*
 * Holds boss settings edited in the Unity inspector: a list of attack entries, each with a
 * pattern, wave and count ranges, prefabs and a wait time, plus escape and relax values.
 */
using UnityEngine;

public class BossEnemyConfig : MonoBehaviour {
	 [System.Serializable]
	 public class AttackConfig {
		  public BossAttackPattern attackPattern;

		  public int attackWaveMin;
		  public int attackWaveMax;
		  public int attackCountMin;
		  [Header ("Attack count range every attack wave")]
		  public int attackCountMax = 2;
		  public GameObject bulletPrefab;
		  public GameObject[] summonPrefab;
		  public EnemySpawner.EnemyInfo enemyInfo;
		  public float bossWaveWaitTime = 1f;
	 }


	 public AttackConfig[] attackPatterns;

	 public int escapeCount;
	 public int escapeDuration;

	 public Vector2 relaxTimeRange;
}
