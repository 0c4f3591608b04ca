using UnityEngine;

/// <summary>
/// 剧情场景角色加载器
/// </summary>
public class SequenceCharacterSpawner : MonoBehaviour
{


}
