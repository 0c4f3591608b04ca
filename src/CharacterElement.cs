/// <summary>
/// One element's model and material names; a null or empty name means none.
/// </summary>
public class CharacterElement
{
	public CharacterElementType elementType;
	public string modelName;
	public string materialName;
}
