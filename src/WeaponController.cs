/*
 * Drives a beam weapon each frame: a layer-9 raycast along this transform's forward locks onto an
 * object tagged enemy or bonus. The lock is kept until another collider blocks the ray or the aim
 * drifts more than 20 degrees off the target. While locked, enemies receive TakeDamage each frame
 * and bonus items get a higher DistFactor. Two spiralling line renderers are rebuilt from
 * BeamStart to the hit. Start must run before Update, because it sizes the vertex arrays.
 */
using System;
using UnityEngine;

public class WeaponController : MonoBehaviour
{
	private AudioSource aSource;
	public Transform AttackGlow;
	public Transform BeamStart;

	public LineRenderer LineRBase;
	public int LRBaseLength;
	public LineRenderer LineRAdd;
	public int LRAddLength;

	public Light WLight;
	private float wlightTargetIntensity;

	public GameObject HitParticleFX;
	public Transform HitGlowTransform;

	public Transform PlasmaGunTransform;

	public GameObject lastEnemy;
	private float nextFire;
	private Vector3 targetPos;

	public Vector3[] arrVertexTargetDirPos;
	public Vector3[] arrVertexForwardDirPos;
	public Vector3[] arrAddVertexTargetDirPos;
	public Vector3[] arrAddVertexForwardDirPos;
	public float BeamUpdateSpeed;

	public Transform VrCamTransform;

	/// <summary>
	/// Only colliders on layer 9 can be hit by the raycast.
	/// </summary>
	private int layerMask = 1 << 9;

	public float Angle;
	public Quaternion RotationDelta;
	public Quaternion LastRotation;

	/// <summary>
	/// Pos1 trails the hit point Pos2 at a lerp rate of 8 per second, so the beam's bend eases
	/// toward a new hit.
	/// </summary>
	public Vector3 Pos1;
	public Vector3 Pos2;

	public Vector3 hitNorm;

	public static WeaponController Instance;
	/// <summary>
	/// While this equals lastEnemy, the beam and glow stay hidden; it is cleared whenever a
	/// non-target blocks the ray.
	/// </summary>
	public GameObject BlockMonsterAttack;

	/// <summary>
	/// The hit point is kept in the target's local space so that Pos2 can follow the target on
	/// frames where the ray misses.
	/// </summary>
	public Vector3 localHit;
	
	public Material AttackGlowMat;
	public Material BeamBaseMat;
	
	public Texture[] AttackGlowTextures;
	public Texture[] BeamTextures;
	
	public bool IsAttacking = false;
	public bool EndAudioPlayed = false;
	
	private void Start ()
	{
		Instance = this;
		aSource = GetComponent<AudioSource>();
		// Both renderers get LRBaseLength vertices, matching the four arrays the beam loop fills.
		LineRBase.SetVertexCount(LRBaseLength);
		LineRAdd.SetVertexCount(LRBaseLength);
		arrVertexTargetDirPos = new Vector3[LRBaseLength];
		arrVertexForwardDirPos = new Vector3[LRBaseLength];

		arrAddVertexTargetDirPos = new Vector3[LRBaseLength];
		arrAddVertexForwardDirPos = new Vector3[LRBaseLength];
	}
	private void OnApplicationQuit()
	{
		SetAttackGlowTexture(true);
	}
	public void SetAttackGlowTexture(bool normalMode)
	{
		// Index 0 of each array is the normal look and index 1 the other, so each array needs two
		// entries.
		AttackGlowMat.mainTexture = normalMode ? AttackGlowTextures[0] : AttackGlowTextures[1];
		BeamBaseMat.mainTexture = normalMode ? BeamTextures[0] : BeamTextures[1];
	}
	private void OnDisable()
	{
		if(AttackGlow != null)
		{
			AttackGlow.gameObject.SetActive(false);
		}
		if(HitParticleFX != null)
		{
			HitParticleFX.SetActive(false);
		}
	}
	void Update ()
	{
		if (GameController.Instance != null && GameController.Instance.Pause)
		{
			return;
		}
		Pos1 = Vector3.Lerp(Pos1, Pos2, Time.deltaTime * 8);

		// Camera forward with its height removed; it is not normalized, so it gets shorter as the
		// camera pitches.
		Vector3 startDir = new Vector3(VrCamTransform.forward.x, 0, 
		                               VrCamTransform.forward.z);

		if (EnemySpawner.Instance != null)
		{
			EnemySpawner.Instance.PlayerViewDirection = startDir;
		}

		// The gun eases toward the targetPos from the previous frame, before this frame resets it;
		// a hit sets it 0.2 units back along the gun's forward.
		PlasmaGunTransform.position = Vector3.Lerp(PlasmaGunTransform.position, targetPos, Time.deltaTime * 9);
		PlasmaGunTransform.rotation = Quaternion.Slerp(PlasmaGunTransform.rotation, transform.rotation, Time.deltaTime * 14);

		Vector3 direction = transform.TransformDirection (Vector3.forward);
		targetPos = transform.position;


		RaycastHit hit;

		if (Physics.Raycast (transform.position, direction, out hit, Mathf.Infinity, layerMask))
		{
			GameObject go = hit.collider.gameObject;

			// Any other tagged collider hides all effects, pauses audio and drops the lock.
			if (go.tag != "enemy" && go.tag != "bonus")
			{
				if(HitParticleFX.activeSelf)
				{
					HitParticleFX.SetActive(false);
				}
				AttackGlow.gameObject.SetActive (false);

				if (LineRBase.enabled)
				{
					LineRBase.enabled = false;
				}
				if (LineRAdd.enabled)
				{
					LineRAdd.enabled = false;
				}

				aSource.Pause();
				BlockMonsterAttack = null;
				lastEnemy = null;
				return;
			}

			targetPos = transform.position + PlasmaGunTransform.forward.normalized * -0.2f;

			hitNorm = hit.normal;

			HitParticleFX.transform.position = hit.point;
			Pos2 = hit.point;

			localHit = go.transform.InverseTransformPoint(Pos2);

			// The start clip plays once for each new target, not on every frame.
			if (lastEnemy == null || lastEnemy != go)
			{
				lastEnemy = go;
				AudioSource.PlayClipAtPoint(AudioBank.Instance.GetAudioClip(AudioBank.Instance.PlayerSounds.ClipsWeaponStart), transform.position);
			}
		}
		else if(lastEnemy != null)
		{
			// The ray missed but the lock remains, so the hit is rebuilt from localHit to follow
			// the target's movement.
			Pos2 = lastEnemy.transform.TransformPoint(localHit);
		}

		WLight.intensity = Mathf.Lerp(WLight.intensity, 0, Time.deltaTime * 5);

		if (lastEnemy != null)
		{
			if(!aSource.isPlaying)
			{
				aSource.Play();
			}
			if (lastEnemy.tag == "enemy")
			{
				// Damage is sent on every locked frame; nextFire only limits the light flash.
				lastEnemy.SendMessage("TakeDamage", Pos2);
			}

			if (Time.time > nextFire)
			{
				float fireRate = 0.3f;
				nextFire = Time.time + fireRate;
				
				// Every 0.3 s the flash has a random intensity of 1 to 2, with range half of that:
				// 1.6 gives 0.8.
				WLight.intensity = UnityEngine.Random.Range(1.0f, 2.0f);
				WLight.range = WLight.intensity * 0.5f;
				
				var fireLen = UnityEngine.Random.Range(0.3f, 0.6f);
			}
			
			WLight.transform.position = Pos2 - (Pos2 - transform.position).normalized * 0.5f;

			if (lastEnemy != null)
			{
				Angle = Vector3.Angle(direction.normalized, (lastEnemy.transform.position - transform.position).normalized);
				
				// The lock drops once the aim is more than 20 degrees from the target's centre.
				if (Angle > 20)
				{
					lastEnemy = null;
				}
			}
		}
		
		if(lastEnemy != null && BlockMonsterAttack != lastEnemy)
		{
			if(lastEnemy.tag == "bonus")
			{
				if(HitParticleFX.activeSelf)
				{
					HitParticleFX.SetActive(false);
				}
				// DistFactor grows by BonusSpeed per second while the bonus stays locked.
				lastEnemy.GetComponent<BonusItem>().DistFactor += GameController.Instance.BonusSpeed * Time.deltaTime;
			}
			AttackGlow.gameObject.SetActive(true);
			
			if (HitParticleFX.activeSelf == false && lastEnemy.tag != "bonus")
			{
				HitParticleFX.SetActive(true);
			}
			
			if (LineRBase.enabled == false)
			{
				LineRBase.enabled = true;
			}
			
			if (LineRAdd.enabled == false)
			{
				LineRAdd.enabled = true;
			}

			var hitLen = Vector3.Distance(BeamStart.position, Pos2);
			// The last vertex (i = N-1) reaches (N-1)/N of the distance: with 10 vertices, that is
			// 90%.
			var lenStep = hitLen / LRBaseLength;

			for (int i = 0; i < LRBaseLength; i++)
			{
				// The spiral rotates with time in the world X-Y plane, whatever the beam
				// direction; its radius is 0.1 for the base beam and 0.02 for the added one.
				var alphaStepX = Mathf.Cos((i*0.3f) - (Time.time * 20));
				var alphaStepY = Mathf.Sin((i*0.3f) - (Time.time * 20));
				
				var hitDelta = Pos1 - BeamStart.position;

				var alphaLerp = Mathf.Cos(i*0.01f);
				var circleVal = 0.1f;
				var circleAddVal = 0.02f;

				var vertPos = BeamStart.position + (hitDelta.normalized * (lenStep*i)) + new Vector3(alphaStepX * (alphaLerp * circleVal), alphaStepY * (alphaLerp * circleVal), 0);
				var vertPosForwardDir = BeamStart.position + (transform.forward.normalized * (lenStep*i)) + new Vector3(alphaStepX * (alphaLerp * circleVal), alphaStepY * (alphaLerp * circleVal), 0);

				var vertPosAdd = BeamStart.position + (hitDelta.normalized * (lenStep*i)) + new Vector3(alphaStepX * (alphaLerp * circleAddVal), alphaStepY * (alphaLerp * circleAddVal), 0);
				var vertPosAddForwardDir = BeamStart.position + (transform.forward.normalized * (lenStep*i)) + new Vector3(alphaStepX * (alphaLerp * circleAddVal), alphaStepY * (alphaLerp * circleAddVal), 0);

				arrVertexTargetDirPos[i] = vertPos;
				arrVertexForwardDirPos[i] = vertPosForwardDir;
				arrAddVertexTargetDirPos[i] = vertPosAdd;
				arrAddVertexForwardDirPos[i] = vertPosAddForwardDir;
			}

			for (int i = 0; i < LRBaseLength; i++)
			{
				// The weight (N-i)/N keeps vertex 0 on the forward path and moves later vertices
				// toward the target path; with N = 10, vertex 5 is halfway.
				var baseVertex = Vector3.Slerp(arrVertexTargetDirPos[i], arrVertexForwardDirPos[i], ((float)LRBaseLength-i)/LRBaseLength);
				var addVertex = Vector3.Slerp(arrAddVertexTargetDirPos[i], arrAddVertexForwardDirPos[i], ((float)LRBaseLength-i)/LRBaseLength);

				LineRBase.SetPosition(i, baseVertex);
				
				LineRAdd.SetPosition(i, addVertex);
			}
		}
		else
		{
			// With no lock, both points reset to 10 units straight ahead, so the next beam bends
			// out from a straight line.
			Pos1 = Pos2 = transform.position + transform.forward.normalized * 10;

			if(HitParticleFX.activeSelf)
			{
				HitParticleFX.SetActive(false);
			}

			aSource.Pause();

			AttackGlow.gameObject.SetActive (false);

			if (LineRBase.enabled)
			{
				LineRBase.enabled = false;
			}
			
			if (LineRAdd.enabled)
			{
				LineRAdd.enabled = false;
			}
		}
	}
}
