/// <summary>
/// Two commands on an enemy: react to being aimed at, and escape.
/// </summary>
public interface IFpsEnemy
{
    void AimedEnemy();

    void Escape();
}
