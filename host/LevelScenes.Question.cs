// The questionnaire in a level: the point of the track where a level's design would ask it. The
// player reaching it stops, and the level's board (PutQuestionViewModel) asks its question; leaving the
// board lets the run go on.
using FluffyUnderware.Curvy;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>
    /// A trigger across the lanes distance along spline that stops the player for the questionnaire and
    /// runs on once the board is left. Before the chunk measures its points (Chunk.InitChunk).
    /// </summary>
    public static SensorController AddQuestionTrigger(GameObject chunk, CurvySpline spline, float distance)
    {
        var sensor = Combat.Sensor(chunk, "QuestionTrigger", Vector3.zero, new Vector3(8f, 2f, 1f), Tag.Player);
        sensor.transform.position = spline.transform.TransformPoint(spline.InterpolateByDistance(distance)) + Vector3.up;
        sensor.TriggerEnter += other =>
        {
            PlayerController.Instance.StopMove(true);
            PutQuestionViewModel.Instance.EnterQuestionBoard(() => PlayerController.Instance.StopMove(false));
        };
        return sensor;
    }
}
