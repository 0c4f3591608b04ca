/*
 * Flies an object from a start point to a target point over owner.lerpTime seconds, working in
 * screen space. SetupPosition converts the target to UI-camera screen coordinates and sets the
 * start point, and StartMove begins the timer. Each LateUpdate interpolates a screen position and
 * maps it to world space through the owner's trailCamera plus screenPositionOffset. On finish it
 * calls MoveOver, decrements the owner's item count, sets the final scale and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SplineMoveItem : MonoBehaviour
{

    internal GameElementSplineMove owner;

    internal Action MoveOver;

    internal bool moveInFxCamera;

    internal AnimationCurve xAxisCurve;

    [Header("Para For Override Scale")]
    internal bool overrideScale;

    internal Vector3 startScale;
    internal Vector3 targetScale;


    internal Camera mainCamera;
    Vector3 targetScreenPosition;

    bool startMove;

    float lerpTimer;

    Vector3 startPosition;

    void LateUpdate()
    {
        if (this.startMove == false)
            return;

        // Level pause freezes the timer; otherwise ignoreTimeScale picks unscaled or scaled time.
        if (LevelStateMachine.GetInstance().IsPaused)
            return;

        this.lerpTimer += this.owner.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

        // The ratio is clamped, but the finish check below compares the raw timer.
        float lerpRatio = Mathf.Clamp01(this.lerpTimer / this.owner.lerpTime);
        //移动位置向量
        var position = Vector3.Slerp(this.startPosition, this.targetScreenPosition, lerpRatio);
        float t = this.xAxisCurve.Evaluate(lerpRatio);
        position.x = Mathf.Lerp(this.startPosition.x, this.targetScreenPosition.x, t);

        // Scale is interpolated only outside FX-camera mode, using the owner's scales unless
        // overrideScale supplies its own.
        if (this.moveInFxCamera == false)
        {
            //计算缩放
            if(this.overrideScale==false)
            {
                base.transform.localScale = Vector3.Lerp(this.owner.startScale,this.owner.targetScale, lerpRatio);
            }
            else
            {
                base.transform.localScale = Vector3.Lerp(this.startScale, targetScale, lerpRatio);
            }
            

            var worldPos = this.owner.trailCamera.ScreenToWorldPoint(position);
            worldPos += this.owner.screenPositionOffset;
            base.transform.position = worldPos;

        }
        else
        {
            var worldPos = this.owner.trailCamera.ScreenToWorldPoint(position);
            worldPos += this.owner.screenPositionOffset;
            base.transform.position = worldPos;
        }


        // The position is placed at the clamped ratio 1 in the same frame that finishes the move.
        if (this.lerpTimer > this.owner.lerpTime)
        {
            //移动完成
            if (this.MoveOver != null)
            {
                this.MoveOver();
            }

            // Unity's object check skips the count when the owner has been destroyed.
            if (this.owner)
                this.owner.currentSplineMoveItemCount--;

            this.lerpTimer = 0;

            this.startMove = false;

            if (this.overrideScale == false)
            {
                base.transform.localScale = Vector3.one;
            }
            else
            {
                base.transform.localScale = targetScale;
            }

            
            this.enabled = false;
        }
    }

    /// <summary>
    /// The target's depth is dropped after conversion, so both points lie at screen z 0.
    /// </summary>
    public void SetupPosition(Vector3 firstPosition, Vector3 lastPosition)
    {
        var uiCamera = GameGUIInstance.Instance.uiCamera;
        lastPosition = uiCamera.WorldToScreenPoint(lastPosition);
        lastPosition.z = 0;
        this.targetScreenPosition = lastPosition;

        // In FX-camera mode, firstPosition is taken as screen coordinates. The object is
        // reparented under fxParent, shrunk to zero scale, activated and its particles started.
        // Otherwise the start point is converted through mainCamera.
        if (this.moveInFxCamera)
        {
            firstPosition.z = 0;

            base.transform.parent = this.owner.fxParent;

            this.startPosition = firstPosition;

            var worldPos =  owner.trailCamera.ScreenToWorldPoint(this.startPosition);
            worldPos+=  this.owner.screenPositionOffset;
            base.transform.position = worldPos;
            base.transform.localRotation = Quaternion.identity;
            base.transform.localScale = Vector3.zero;


            base.transform.gameObject.SetActive(true);
            this.enabled = true;


            var particle = GetComponent<ParticleSystem>();
            if (particle)
            {
                particle.Play();
            }
        }
        else
        {
            var mainCameraScreenPos = this.mainCamera.WorldToScreenPoint(firstPosition);

            mainCameraScreenPos.z = 0;
            this.startPosition = mainCameraScreenPos;

            this.enabled = true;
        }
    }

    /// <summary>
    /// SetupPosition must run first, since it sets both endpoints and enables this component.
    /// </summary>
    [ContextMenu("StartMove")]
    public void StartMove()
    {
        this.startMove = true;
        this.lerpTimer = 0;
    }

    /// <summary>
    /// Fires MoveOver and stops the motion, but leaves the owner's count, the scale and the enabled
    /// flag as they are.
    /// </summary>
    [ContextMenu("DisableMove")]
    public void DisableMove()
    {
        if (this.MoveOver != null)
            this.MoveOver();

        this.startMove = false;
    }
}
