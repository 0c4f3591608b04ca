// The level's intro cut-scenes and tutorial zones: the camera-animator intro and the portal intro
// that a level scene may hold, played as the level starts, and the zones of a tutorial level. Their art is
// absent: cameras, animators and points are blank objects.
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

    /// <summary>
    /// A portal intro that plays as the level starts: the player stands in a passage beside the track,
    /// turns and runs into the passage's portal, which takes it to the start of the lane; the intro ends
    /// once the camera, following on, has passed the portal too.
    /// </summary>
    public static SequenceSimulator AddPortalIntro(GameObject chunk, CurvySpline lane)
    {
        var passage = Child(chunk, "Passage", new Vector3(20f, 0f, 0f));
        var ground = Child(passage, "Ground", new Vector3(0f, -0.5f, 0f)).AddComponent<BoxCollider>();
        ground.size = new Vector3(4f, 1f, 30f);
        var go = Child(chunk, "PortalIntro", Vector3.zero);
        var intro = go.AddComponent<SequenceSimulator>();
        intro.playOnStart = true;
        intro.standDuration = 1f;
        intro.actionPoint = 0.3f;
        intro.portalChangePoint = 0.5f;
        intro.turnBackDuration = 0.3f;
        intro.passagewayMoveSpeed = 5f;
        intro.acceleration = 2f;
        intro.startPoint = Child(passage, "StartPoint", new Vector3(0f, 0f, -10f)).transform;
        intro.pointCamera = Child(passage, "PointCamera", new Vector3(0f, 3f, -6f)).transform;
        intro.enterDoorEffect = Child(passage, "DoorEffect", Vector3.zero).AddComponent<Animator>();
        // One portal, from the passage to the lane's start, where the level's chunks are entered.
        var portal = Child(passage, "Portal", Vector3.zero);
        intro.portalController = intro.portalBController = portal.AddComponent<PortalController>();
        intro.portalController.cameraA = Child(portal, "CameraA", Vector3.zero).AddComponent<Camera>();
        intro.portalController.cameraB = Child(portal, "CameraB", Vector3.zero).AddComponent<Camera>();
        ChunkManager.Instance.portalEnterNode = Child(chunk, "PortalEnterNode", lane.transform.localPosition).transform;
        var box = portal.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 20f, 1f);
        var trigger = portal.AddComponent<PortalTrigger>();
        trigger.portalController = intro.portalController;
        trigger.lastIntroPortal = true;
        trigger.args = new CameraRotateEffect.RotateCameraArgs { disabled = true };
        return intro;
    }

    /// <summary>
    /// A zone across the lanes distance along lane where the tutorial asks for the move of type.
    /// </summary>
    public static TutorialTrigger AddTutorialTrigger(GameObject chunk, CurvySpline lane, float distance, TutorialManager.TutorialTrigger type)
    {
        var go = Child(chunk, "Tutorial" + type, Vector3.zero);
        go.transform.position = lane.transform.TransformPoint(lane.InterpolateByDistance(distance)) + Vector3.up;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3 * LaneWidth, 2f, 1f);
        var trigger = go.AddComponent<TutorialTrigger>();
        trigger.triggerType = type;
        return trigger;
    }
}
