using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;

/// <summary>
/// Ultimate that sweeps beams back and forth between two rotations and damages targets near where
/// the beam hits; a magnet ability swaps in a different set of renderers and effects.
/// </summary>
public class BeamSkill : BaseCharacterSkill
{
	public enum BeamSkillState
	{
		None,
		FadeState,
		NormalState
	}

	/// <summary>
	/// Each hit effect is shared by three consecutive line renderers; see the num3 % 3 checks
	/// below.
	/// </summary>
	private const int LineRenderCount = 3;

	public float attackRadius = 2f;

	public DamageArgs attackArgs;

	public float fadeInTime;

	public float maxAttackDistance;

	public LayerMask layerMask;

	public Transform shootPoint;

	public ParticleSystem[] hitFx;

	public ParticleSystem[] changedHitFx;

	public GameObject[] renderRoot;

	public GameObject[] changedRoot;

	public ParticleSystem eyeFx;

	public ParticleSystem changedEyeFx;

	/// <summary>
	/// Element 0 and element 1 are the two ends of the sweep.
	/// </summary>
	[Rotation]
	public Quaternion[] rotationSlerp;

	public LineRenderer[] rayRenders;

	public LineRenderer[] changedTarget;

	public GameObject petPrefab;

	public float petEscapeDuration;

	public float petEscapeSpeed;

	public Vector2 escapeDirectionRange;

	private Collider attackCollider;

	private float fadeTimer;

	private float currentDistance;

	private float fadeStartDistance;

	private BeamSkill.BeamSkillState state;

	private bool inverse;

	private LineRenderer[] currentRenders;

	private GameObject[] currentRoot;

	private ParticleSystem[] currentHitFx;

	private ParticleSystem currentEyeFx;

	private Vector3 offset;

	private List<GameObject> petModels;

	private bool enablePetMove;

	private Vector3 moveDirection;

	private float petMoveTimer;

	private readonly string skillName = "BeamSkill";

	public BeamSkill.BeamSkillState State
	{
		get
		{
			return this.state;
		}
		set
		{
			// Any assignment restarts the fade timer, even assigning the same state.
			this.state = value;
			this.fadeTimer = 0f;
		}
	}

	public override string SkillName
	{
		get
		{
			return this.skillName;
		}
	}

	private void Awake()
	{
		this.OnAwake();
		this.attackArgs.sender = PlayerController.Instance.gameObject;
		this.currentRoot = this.renderRoot;
	}

	private void Update()
	{
		this.UpdatePetMove();
		if (this.State == BeamSkill.BeamSkillState.FadeState)
		{
			this.fadeTimer += Time.deltaTime;
			float t = Mathf.Clamp01(this.fadeTimer / this.fadeInTime);
			// Both lerp ends are the same value, so the beam length is always maxAttackDistance.
			this.currentDistance = Mathf.Lerp(this.maxAttackDistance, this.maxAttackDistance, t);
			if (this.inverse)
			{
				Quaternion localRotation = Quaternion.Slerp(this.rotationSlerp[1], this.rotationSlerp[0], t);
				int num = 0;
				foreach (GameObject gameObject in this.currentRoot)
				{
					gameObject.transform.localRotation = localRotation;
					this.currentHitFx[num].transform.localRotation = localRotation;
					num++;
				}
			}
			else
			{
				Quaternion localRotation2 = Quaternion.Slerp(this.rotationSlerp[0], this.rotationSlerp[1], t);
				int num2 = 0;
				foreach (GameObject gameObject2 in this.currentRoot)
				{
					gameObject2.transform.localRotation = localRotation2;
					this.currentHitFx[num2].transform.localRotation = localRotation2;
					num2++;
				}
			}
			// At the end of each sweep the state is set again, which resets the timer, and the
			// direction flips, so the beam keeps sweeping back and forth.
			if (this.fadeTimer > this.fadeInTime)
			{
				this.State = BeamSkill.BeamSkillState.FadeState;
				this.inverse = !this.inverse;
			}
		}
		// The sweep direction is read from whichever root is currently in use.
		Vector3 forward = this.currentRoot[0].transform.forward;
		if (this.State != BeamSkill.BeamSkillState.None)
		{
			foreach (GameObject gameObject3 in this.currentRoot)
			{
				gameObject3.SetActive(true);
			}
			RaycastHit raycastHit;
			if (Physics.SphereCast(this.shootPoint.position, 1f, forward, out raycastHit, this.currentDistance, this.layerMask))
			{
				Vector3 vector = Vector3.zero;
				int num3 = 0;
				foreach (LineRenderer lineRenderer in this.currentRenders)
				{
					Vector3 b = Vector3.zero;
					b.z = raycastHit.distance;
					lineRenderer.SetPosition(1, b);
					vector = lineRenderer.transform.localPosition + b;
					vector = lineRenderer.transform.TransformPoint(vector);
					// Renderers 0, 3 and 6 place hit effects 0, 1 and 2, so currentHitFx needs
					// about a third as many entries as currentRenders.
					if (num3 % 3 == 0)
					{
						this.currentHitFx[num3 / 3].transform.position = vector;
					}
					num3++;
				}
				Collider[] array3 = Physics.OverlapSphere(raycastHit.point, this.attackRadius);
				foreach (Collider collider in array3)
				{
					// The damageable is looked up on the attached rigidbody when there is one,
					// otherwise on the collider itself.
					IDamageable damageable = collider.attachedRigidbody ? collider.attachedRigidbody.GetComponent<IDamageable>() : collider.GetComponent<IDamageable>();
					if (damageable != null)
					{
						damageable.Damage(this.attackArgs);
						IEnemy enemy = damageable as IEnemy;
						if (enemy != null && enemy.IsDead)
						{
							// Every enemy killed by the beam shortens the recharge through
							// ApplyAbility.
							this.ApplyAbility();
						}
					}
					this.OnDamagedTarget(damageable);
				}
			}
			else
			{
				Vector3 vector2 = Vector3.zero;
				int num4 = 0;
				foreach (LineRenderer lineRenderer2 in this.currentRenders)
				{
					Vector3 b2 = Vector3.zero;
					b2.z = this.currentDistance;
					lineRenderer2.SetPosition(1, b2);
					vector2 = lineRenderer2.transform.localPosition + b2;
					vector2 = lineRenderer2.transform.TransformPoint(vector2);
					if (num4 % 3 == 0)
					{
						this.currentHitFx[num4 / 3].transform.position = vector2;
					}
					num4++;
				}
			}
		}
		else
		{
			foreach (GameObject gameObject4 in this.currentRoot)
			{
				gameObject4.SetActive(false);
			}
		}
	}

	protected override void OnTakeCharacterSkill()
	{
		this.State = BeamSkill.BeamSkillState.FadeState;
		this.SwitchRenders();
		if (GameAudioManager.GetInstance())
		{
		}
		this.CreatePetModel();
	}

	protected override void OnCharacterSkillEnd()
	{
		this.State = BeamSkill.BeamSkillState.None;
		foreach (ParticleSystem particleSystem in this.currentHitFx)
		{
			particleSystem.gameObject.SetActive(false);
		}
		if (this.currentEyeFx)
		{
			this.currentEyeFx.gameObject.SetActive(false);
		}
		if (GameAudioManager.GetInstance())
		{
		}
	}

	private void ApplyAbility()
	{
		if (GameData.Instance == null)
		{
			return;
		}
		float floatParameter = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillKillCoolDown);
		base.ApplyCoolDownTime(floatParameter);
	}

	/// <summary>
	/// The list is created empty the first time, so pets only reappear once models have been added
	/// to it.
	/// </summary>
	private void CreatePetModel()
	{
		if (this.petModels == null)
		{
			this.petModels = new List<GameObject>();
		}
		else
		{
			foreach (GameObject gameObject in this.petModels)
			{
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.SetActive(true);
			}
		}
	}

	private void SwitchRenders()
	{
		bool flag = true;
		float num = 0f;
		if (GameData.Instance != null)
		{
			// Having the magnet ability selects the changed renderer set and also adds a magnet
			// effect for its duration.
			flag = !GameData.Instance.DataSource.CheckHasAbility(ModifyDataType.SkillMagnetDuration, ref num);
		}
		this.currentRenders = ((!flag) ? this.changedTarget : this.rayRenders);
		this.currentRoot = ((!flag) ? this.changedRoot : this.renderRoot);
		this.currentHitFx = ((!flag) ? this.changedHitFx : this.hitFx);
		this.currentEyeFx = ((!flag) ? this.changedEyeFx : this.eyeFx);
		foreach (ParticleSystem particleSystem in this.currentHitFx)
		{
			particleSystem.gameObject.SetActive(true);
			particleSystem.Play();
		}
		this.currentEyeFx.gameObject.SetActive(true);
		this.currentEyeFx.Play();
		foreach (LineRenderer lineRenderer in this.rayRenders)
		{
			lineRenderer.gameObject.SetActive(flag);
		}
		foreach (LineRenderer lineRenderer2 in this.changedTarget)
		{
			lineRenderer2.gameObject.SetActive(!flag);
		}
		if (!flag)
		{
			BaseEffect baseEffect = ItemEffectManager.Instance.AddEffect("MagnetEffect", EffectDisplayType.Collected, false);
			IParaModifiable paraModifiable = baseEffect;
			if (paraModifiable != null)
			{
				paraModifiable.ModifyDuration(num);
			}
		}
	}

	private void UpdatePetMove()
	{
		if (!this.enablePetMove)
		{
			return;
		}
		this.petMoveTimer += Time.deltaTime;
		foreach (GameObject gameObject in this.petModels)
		{
			BeamSkillEmitter component = gameObject.GetComponent<BeamSkillEmitter>();
			float t = Mathf.Clamp01(this.petMoveTimer / this.petEscapeDuration);
			// Each pet starts moving up and turns sideways toward its own side over
			// petEscapeDuration.
			this.moveDirection = Vector3.Lerp(Vector3.up, (!component.isLeft) ? Vector3.right : (-Vector3.right), t);
			Vector3 b = this.moveDirection * this.petEscapeSpeed * Time.deltaTime;
			component.transform.position += b;
		}
		if (this.petMoveTimer > this.petEscapeDuration)
		{
			this.petMoveTimer = 0f;
			this.enablePetMove = false;
			foreach (GameObject gameObject2 in this.petModels)
			{
				BeamSkillEmitter component2 = gameObject2.GetComponent<BeamSkillEmitter>();
				component2.gameObject.SetActive(false);
				component2.trailRender.SetActive(false);
			}
		}
	}

	public void CancelShield()
	{
		if (this.petModels == null)
		{
			return;
		}
		foreach (GameObject gameObject in this.petModels)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true only when every pet is active, and starts their escape; an empty list also
	/// returns true.
	/// </summary>
	public bool OnDamage()
	{
		if (this.petModels == null)
		{
			return false;
		}
		foreach (GameObject gameObject in this.petModels)
		{
			if (!gameObject.activeInHierarchy)
			{
				return false;
			}
		}
		foreach (GameObject gameObject2 in this.petModels)
		{
			BeamSkillEmitter component = gameObject2.GetComponent<BeamSkillEmitter>();
			this.petMoveTimer = 0f;
			component.trailRender.SetActive(true);
			this.moveDirection = Vector3.up;
			this.enablePetMove = true;
		}
		return true;
	}
}
