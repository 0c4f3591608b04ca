/// <summary>
/// Asks the game data and the task view model, each only if present, to update their statistic
/// data.
/// </summary>
public static class InGameStatistic
{
    public static void InGameStatitic()
    {
        var gameData = GameData.Instance;

        if (gameData)
        {
            gameData.UpdateStatisticData();
        }

        var task = TaskViewModel.Instance;
        if (task)
        {
            task.UpdateStatisticData();
        }
    }
}
