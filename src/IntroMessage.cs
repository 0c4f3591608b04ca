/// <summary>
/// Five intro milestones for game start and boss intros, plus player fury.
/// </summary>
public enum IntroMessage
{
    GameStartIntroStart,
    GameStartIntroEnd,
    BossIntroStart,
    PlayerFury,
    BossIntroEnd,
}
