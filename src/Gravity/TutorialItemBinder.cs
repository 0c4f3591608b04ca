namespace Gravity
{
    /// <summary>
    /// The general tutorial binder whose settings PackageTutorialBinder copies; only the kind of its
    /// condition check is named by the game.
    /// </summary>
    public class TutorialItemBinder
    {
        public enum ConditionCheck
        {
            None,
        }
    }
}
