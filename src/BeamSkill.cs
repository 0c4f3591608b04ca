/*
 * Fires beams while the character skill is active. OnTakeCharacterSkill sets FadeState, picks the
 * normal or magnet set of roots, line renderers and hit effects through SwitchRenders, and shows
 * the pets. Each frame Update swings the beam roots between the two rotationSlerp angles over
 * fadeInTime, sphere-casts from shootPoint along the first root's forward, stretches every line
 * renderer to the hit distance or to currentDistance, and damages IDamageables near the hit point,
 * with kills shortening the cooldown through ApplyAbility. OnCharacterSkillEnd sets None, which
 * hides the roots on the next Update, and OnDamage sends the pets off on a timed escape path.
 */
using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;

public class BeamSkill : BaseCharacterSkill
{
	public enum BeamSkillState
	{
		None,
		FadeState,
		NormalState
	}

	/// <summary>
	/// Each hit effect is shared by three consecutive line renderers; see the
	/// rendererIndex % LineRenderCount checks below.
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

	/// <summary>
	/// The current* fields hold whichever set SwitchRenders last picked, normal or magnet.
	/// </summary>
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
		// Every assignment, even of the same value, restarts fadeTimer.
		set
		{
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
		// Gives Update a root to read forward from before SwitchRenders first runs.
		this.currentRoot = this.renderRoot;
	}

	private void Update()
	{
		this.UpdatePetMove();
		if (this.State == BeamSkill.BeamSkillState.FadeState)
		{
			this.fadeTimer += Time.deltaTime;
			float t = Mathf.Clamp01(this.fadeTimer / this.fadeInTime);
			this.currentDistance = Mathf.Lerp(this.maxAttackDistance, this.maxAttackDistance, t);
			// inverse flips on each pass, so the swing goes [0] to [1], then [1] to [0], and so
			// on.
			if (this.inverse)
			{
				Quaternion localRotation = Quaternion.Slerp(this.rotationSlerp[1], this.rotationSlerp[0], t);
				int index = 0;
				foreach (GameObject root in this.currentRoot)
				{
					root.transform.localRotation = localRotation;
					this.currentHitFx[index].transform.localRotation = localRotation;
					index++;
				}
			}
			else
			{
				Quaternion localRotation = Quaternion.Slerp(this.rotationSlerp[0], this.rotationSlerp[1], t);
				int index = 0;
				foreach (GameObject root in this.currentRoot)
				{
					root.transform.localRotation = localRotation;
					this.currentHitFx[index].transform.localRotation = localRotation;
					index++;
				}
			}
			// Re-assigning FadeState through the property resets fadeTimer to zero, so the next
			// pass starts in the other direction.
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
			foreach (GameObject root in this.currentRoot)
			{
				root.SetActive(true);
			}
			RaycastHit raycastHit;
			// Casts a sphere of radius 1 along the first root's forward, up to currentDistance,
			// against layerMask only.
			if (Physics.SphereCast(this.shootPoint.position, 1f, forward, out raycastHit, this.currentDistance, this.layerMask))
			{
				Vector3 hitPosition = Vector3.zero;
				int rendererIndex = 0;
				foreach (LineRenderer lineRenderer in this.currentRenders)
				{
					Vector3 end = Vector3.zero;
					// Endpoints are local to each renderer, so only z is set, to the hit distance.
					end.z = raycastHit.distance;
					lineRenderer.SetPosition(1, end);
					hitPosition = lineRenderer.transform.localPosition + end;
					hitPosition = lineRenderer.transform.TransformPoint(hitPosition);
					// Each hit effect follows one renderer in three: with six renderers, renderers
					// 0 and 3 place effects 0 and 1.
					if (rendererIndex % LineRenderCount == 0)
					{
						this.currentHitFx[rendererIndex / LineRenderCount].transform.position = hitPosition;
					}
					rendererIndex++;
				}
				// The damage area is a sphere of attackRadius around the hit point, so targets
				// next to the impact are hit too.
				Collider[] hits = Physics.OverlapSphere(raycastHit.point, this.attackRadius);
				foreach (Collider collider in hits)
				{
					// Looks for IDamageable on the attached Rigidbody when there is one, otherwise
					// on the collider itself.
					IDamageable damageable = collider.attachedRigidbody ? collider.attachedRigidbody.GetComponent<IDamageable>() : collider.GetComponent<IDamageable>();
					if (damageable != null)
					{
						damageable.Damage(this.attackArgs);
						IEnemy enemy = damageable as IEnemy;
						// Only a target that is dead after this hit counts as a kill.
						if (enemy != null && enemy.IsDead)
						{
							this.ApplyAbility();
						}
					}
					this.OnDamagedTarget(damageable);
				}
			}
			else
			{
				Vector3 endPosition = Vector3.zero;
				int rendererIndex = 0;
				foreach (LineRenderer lineRenderer in this.currentRenders)
				{
					Vector3 end = Vector3.zero;
					// With no hit, the beams extend to the full currentDistance.
					end.z = this.currentDistance;
					lineRenderer.SetPosition(1, end);
					endPosition = lineRenderer.transform.localPosition + end;
					endPosition = lineRenderer.transform.TransformPoint(endPosition);
					if (rendererIndex % LineRenderCount == 0)
					{
						this.currentHitFx[rendererIndex / LineRenderCount].transform.position = endPosition;
					}
					rendererIndex++;
				}
			}
		}
		else
		{
			foreach (GameObject root in this.currentRoot)
			{
				root.SetActive(false);
			}
		}
	}

	protected override void OnTakeCharacterSkill()
	{
		this.State = BeamSkill.BeamSkillState.FadeState;
		// State is set first; Update reads the sets that SwitchRenders picks only on the next
		// frame.
		this.SwitchRenders();
		if (GameAudioManager.GetInstance())
		{
		}
		this.CreatePetModel();
	}

	protected override void OnCharacterSkillEnd()
	{
		// None makes the next Update deactivate every current root.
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
		// Without GameData no cooldown bonus is granted.
		if (GameData.Instance == null)
		{
			return;
		}
		float floatParameter = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillKillCoolDown);
		base.ApplyCoolDownTime(floatParameter);
	}

	private void CreatePetModel()
	{
		// The first call only creates an empty list; later calls reset each stored pet to its
		// local origin and show it.
		if (this.petModels == null)
		{
			this.petModels = new List<GameObject>();
		}
		else
		{
			foreach (GameObject petModel in this.petModels)
			{
				petModel.transform.localPosition = Vector3.zero;
				petModel.SetActive(true);
			}
		}
	}

	private void SwitchRenders()
	{
		bool withoutMagnet = true;
		float magnetDuration = 0f;
		if (GameData.Instance != null)
		{
			// Having the SkillMagnetDuration ability selects the changed set and returns its
			// duration through the ref argument.
			withoutMagnet = !GameData.Instance.DataSource.CheckHasAbility(ModifyDataType.SkillMagnetDuration, ref magnetDuration);
		}
		this.currentRenders = ((!withoutMagnet) ? this.changedTarget : this.rayRenders);
		this.currentRoot = ((!withoutMagnet) ? this.changedRoot : this.renderRoot);
		this.currentHitFx = ((!withoutMagnet) ? this.changedHitFx : this.hitFx);
		this.currentEyeFx = ((!withoutMagnet) ? this.changedEyeFx : this.eyeFx);
		foreach (ParticleSystem particleSystem in this.currentHitFx)
		{
			particleSystem.gameObject.SetActive(true);
			particleSystem.Play();
		}
		this.currentEyeFx.gameObject.SetActive(true);
		this.currentEyeFx.Play();
		// Both sets of line renderers are toggled, so only the chosen set is visible.
		foreach (LineRenderer lineRenderer in this.rayRenders)
		{
			lineRenderer.gameObject.SetActive(withoutMagnet);
		}
		foreach (LineRenderer lineRenderer in this.changedTarget)
		{
			lineRenderer.gameObject.SetActive(!withoutMagnet);
		}
		if (!withoutMagnet)
		{
			// The magnet effect lasts as long as the ability's duration.
			BaseEffect baseEffect = ItemEffectManager.Instance.AddEffect("MagnetEffect", EffectDisplayType.Collected, false);
			IParaModifiable paraModifiable = baseEffect;
			if (paraModifiable != null)
			{
				paraModifiable.ModifyDuration(magnetDuration);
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
		foreach (GameObject petModel in this.petModels)
		{
			BeamSkillEmitter emitter = petModel.GetComponent<BeamSkillEmitter>();
			float t = Mathf.Clamp01(this.petMoveTimer / this.petEscapeDuration);
			// The direction blends from up toward the pet's side: with petEscapeDuration 1, at 0.5
			// s a right-side pet gets (0.5, 0.5, 0), so it moves at about 0.71 times
			// petEscapeSpeed.
			this.moveDirection = Vector3.Lerp(Vector3.up, (!emitter.isLeft) ? Vector3.right : (-Vector3.right), t);
			Vector3 b = this.moveDirection * this.petEscapeSpeed * Time.deltaTime;
			emitter.transform.position += b;
		}
		// Once the escape time is over, pets and trails are hidden and the timer is reset.
		if (this.petMoveTimer > this.petEscapeDuration)
		{
			this.petMoveTimer = 0f;
			this.enablePetMove = false;
			foreach (GameObject petModel in this.petModels)
			{
				BeamSkillEmitter emitter = petModel.GetComponent<BeamSkillEmitter>();
				emitter.gameObject.SetActive(false);
				emitter.trailRender.SetActive(false);
			}
		}
	}

	public void CancelShield()
	{
		if (this.petModels == null)
		{
			return;
		}
		foreach (GameObject petModel in this.petModels)
		{
			petModel.SetActive(false);
		}
	}

	public bool OnDamage()
	{
		if (this.petModels == null)
		{
			return false;
		}
		// Returns false if any pet is already inactive, so the escape starts only when every pet
		// is showing; an empty list returns true.
		foreach (GameObject petModel in this.petModels)
		{
			if (!petModel.activeInHierarchy)
			{
				return false;
			}
		}
		// Starts the escape: restarts the timer, shows each trail and enables UpdatePetMove.
		foreach (GameObject petModel in this.petModels)
		{
			BeamSkillEmitter emitter = petModel.GetComponent<BeamSkillEmitter>();
			this.petMoveTimer = 0f;
			emitter.trailRender.SetActive(true);
			this.moveDirection = Vector3.up;
			this.enablePetMove = true;
		}
		return true;
	}
}
