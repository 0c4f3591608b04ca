/*
 * Serializes the node's inspector-configured metadata to JSON. The chosen type is paired with the
 * one data block that belongs to it, and the pair is written with ToJsonWithTypeName. The other
 * two data blocks are left out of the output.
 */
using UnityEngine;
using Gravity;

namespace Test
{
  public class NodeMetadata : MonoBehaviour, INodeMetadata
  {
    public MetadataType type;
    public LevelData levelData;
    public BossLevelData bossLevelData;
    public FxData fxData;

    [System.Serializable]
    public class LevelData
    {
      public int index;
    }

    [System.Serializable]
    public class BossLevelData
    {
      public int index;
      public int starNumber;
    }

    [System.Serializable]
    public class FxData
    {
      public string fxName;
      public int duration;
    }

    /// <summary>
    /// Wrapper that gets serialized: the type tag together with its matching data object.
    /// </summary>
    public class Metadata
    {
      public MetadataType type;
      public object data;
    }

    public string GetJson()
    {
      Metadata meta = new Metadata();
      meta.type = type;
      // A type value outside the listed cases leaves data null.
      switch (type)
      {
        case MetadataType.Level:
          meta.data = levelData;
          break;
        case MetadataType.BossLevel:
          meta.data = bossLevelData;
          break;
        case MetadataType.Fx:
          meta.data = fxData;
          break;
      }
      var json = meta.ToJsonWithTypeName(); 
      return json;
    }

    public enum MetadataType
    {
      Level,
      BossLevel,
      Fx,
    }
  }
}
