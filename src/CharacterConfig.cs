/*
 * Holds at most one CharacterElement per element type; Get returns null for a missing type, which
 * RemoveUnused treats as unused.
 */
using System.Collections.Generic;

public class CharacterConfig
{
	// 캐릭터 요소들 (모델명, 재질명)
	public Dictionary<CharacterElementType, CharacterElement> dictionary;

	public CharacterConfig()
	{
		dictionary = new Dictionary<CharacterElementType, CharacterElement>();
	}

	public CharacterElement Get( CharacterElementType elementType )
	{
		CharacterElement ce;
		dictionary.TryGetValue( elementType , out ce );
		return ce;		
	}
}
