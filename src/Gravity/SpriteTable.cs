// SpriteTable: an asset holding a set of sprites, looked up by name.
using System.Collections.Generic;
using UnityEngine;

namespace Gravity
{
    public class SpriteTable : ScriptableObject
    {
        [SerializeField]
        private List<Sprite> spriteList = new List<Sprite>();

        /// <summary>
        /// Null when no sprite has that name.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            return spriteList.Find(sprite => sprite.name == name);
        }
    }
}
