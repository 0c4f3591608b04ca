/*
 * Forwards rendering control to a BendController and a bend Animator. Enabling the component turns
 * bending on, disabling it turns bending off, and each Update refreshes the shader.
 */
using UnityEngine;

public class RenderController : MonoBehaviour
{
	public BendController bendController;

	public Animator bendAnimator;

	public AmbientSetting ambientSetting;

	public static RenderController Instance
	{
		get
		{
			// The instance is looked up lazily; if none exists it logs and returns null, then
			// searches again on the next access.
			if (!instance)
			{
				instance = (FindObjectOfType(typeof(RenderController)) as RenderController);
				if (!instance)
				{
					Debug.Log("Can not find RenderController instance");
				}
			}
			return instance;
		}
	}

	private void OnEnable()
	{
		this.SetEnable(true);
	}

	private void OnDisable()
	{
		this.SetEnable(false);
	}

	public void Update()
	{
		this.bendController.UpdateShader();
	}

	public void SetEnable(bool enable)
	{
		if (enable)
		{
			this.bendController.EnableBend();
		}
		else
		{
			this.bendController.DisableBend();
		}
	}

	public void SetBendDirection(RenderController.BendDirection direction)
	{
		// Left sets Horizontal to -1, Right sets it to 1, and Down, Up and Center all set it to 0.
		if (direction == RenderController.BendDirection.Left)
		{
			this.bendAnimator.SetInteger("Horizontal", -1);
		}
		else if (direction == RenderController.BendDirection.Right)
		{
			this.bendAnimator.SetInteger("Horizontal", 1);
		}
		else
		{
			this.bendAnimator.SetInteger("Horizontal", 0);
		}
	}

	private static RenderController instance;

	public enum BendDirection
	{
		Down,
		Up,
		Left,
		Right,
		Center
	}
}
