/*
 * Maps each element type to fixed metadata: the node name its model attaches under, and whether
 * Combine leaves it out. Body, Feet and Head have no node name, so GetNode places them under
 * modelNode, and they are merged. Hat, Bag and the three weapon types attach to named nodes and
 * stay separate.
 */
using System.Collections.Generic;

public class CharacterElementMeta
{
	// 모델링이 부착될 부모 노드 이름
	public string modelParentNode;

	// Combine 할 때 포함 할지 말지 여부
	public bool skipCombine;

	private static Dictionary<CharacterElementType, CharacterElementMeta> dictionary;
	static CharacterElementMeta()
	{
		dictionary = new Dictionary<CharacterElementType, CharacterElementMeta>()
		{
			{ CharacterElementType.Body,    new CharacterElementMeta{ skipCombine = false } },
			{ CharacterElementType.Feet,    new CharacterElementMeta{ skipCombine = false } },
			{ CharacterElementType.Head,    new CharacterElementMeta{ skipCombine = false } },

			{ CharacterElementType.Hat,     new CharacterElementMeta{ skipCombine = true , modelParentNode = "HatNode" } },
			{ CharacterElementType.Bag,     new CharacterElementMeta{ skipCombine = true , modelParentNode = "BagNode" } },

			{ CharacterElementType.WeaponSR,new CharacterElementMeta{ skipCombine = true , modelParentNode = "WeaponSR" } },
			{ CharacterElementType.WeaponSL,new CharacterElementMeta{ skipCombine = true , modelParentNode = "WeaponSL" } },
			{ CharacterElementType.WeaponDR,new CharacterElementMeta{ skipCombine = true , modelParentNode = "WeaponDR" } },
		};
	}

	static CharacterElementMeta femaleHeadMeta = new CharacterElementMeta(){ skipCombine = false };
	/// <summary>
	/// Head with isFemale returns its own entry; a type missing from the table returns null, and
	/// callers read its fields without a check, so every type used must be listed.
	/// </summary>
	public static CharacterElementMeta Get( CharacterElementType elementType , bool isFemale )
	{
		if ( elementType == CharacterElementType.Head && isFemale )
		{
			return femaleHeadMeta;
		}

		CharacterElementMeta meta;
		dictionary.TryGetValue( elementType , out meta );
		return meta;
	}
}
