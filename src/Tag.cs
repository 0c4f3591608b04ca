/*
 * Tag name constants, plus a helper that tests whether a collider has any tag from a given list.
 */
using UnityEngine;

public static class Tag
{
  public const string Player = "Player";
  public const string Enemy = "Enemy";
  public const string FlyingEnemy = "FlyingEnemy";
  public const string CoinSpawnPoint = "CoinSpawnPoint";
  public const string EnemySpawnPoint = "EnemySpawnPoint";
  public const string Collectable = "Collectable";
  public const string CollectableDetect = "CollectableDetect";
  public const string Environment = "Environment";
  public const string Block = "Block";
  public const string Ground = "Ground";
  public const string MainCamera = "MainCamera";

  /// <summary>
  /// Returns true at the first tag that matches. An empty array gives false.
  /// </summary>
  public static bool CheckTag(Collider other, string[] targetTags)
  {
    foreach (var tag in targetTags)
    {
      if (other.CompareTag(tag))
      {
        return true;             
      }
    }
    return false;
  }
}
