// The level's intro cut-scene (issue 12): the camera-animator intro that a level scene may hold, played as
// the level starts. Its art is absent: the cameras, animators and model points are blank objects.
using FluffyUnderware.Curvy;
using UnityEngine;

public static partial class LevelScenes
{
    /// <summary>
    /// An intro that plays as the level starts: two camera shots of seconds each, the player's character
    /// on the shots' model points (the first at the lane's start, the second distance along it), after
    /// which the run begins where the second shot left the player.
    /// </summary>
    public static SequenceAnimatorController AddIntro(GameObject chunk, CurvySpline lane, float distance, float seconds)
    {
        var go = Child(chunk, "Intro", Vector3.zero);
        // The intro's own timeline, whose events the intro answers.
        go.AddComponent<Animator>();
        var intro = go.AddComponent<SequenceAnimatorController>();
        intro.playOnStart = true;
        intro.firstAnimationDuration = seconds;
        intro.maxDuration = seconds;
        intro.cameraCrossFadeDuration = 0.5f;
        intro.firstModelPoint = Child(go, "FirstModelPoint", lane.transform.localPosition).transform;
        intro.modelPoint = Child(go, "ModelPoint", Vector3.zero).transform;
        intro.modelPoint.position = lane.transform.TransformPoint(lane.InterpolateByDistance(distance));
        intro.firstIntroCamera = Child(go, "FirstIntroCamera", new Vector3(0f, 3f, -5f));
        intro.firstAnimator = intro.firstIntroCamera.AddComponent<Animator>();
        intro.introCamera = Child(Child(go, "IntroCameraRoot", Vector3.zero), "IntroCamera", new Vector3(0f, 3f, -5f));
        intro.introCamera.AddComponent<Camera>();
        intro.secondAnimator = intro.introCamera.AddComponent<Animator>();
        intro.disableTargets = new GameObject[0];
        intro.fxs = new ParticleSystem[0];
        // The character shown in the shots, by the name of the player's character.
        var character = BagManager.Instance.CurrentCharacterItem.AssetName;
        if (!Resources.Load<GameObject>("IntroPrefabs/" + character))
            EngineHost.AddResource("IntroPrefabs/" + character, Inactive(character));
        return intro;
    }
}
