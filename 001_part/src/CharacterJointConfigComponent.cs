/*
 * Switches a character between animation and ragdoll physics. Init saves the root rigidbody's
 * local pose, gathers the CharacterJoints below this object and makes the root kinematic. It also
 * snapshots each child tagged "Weapon" under the search nodes, with that weapon's physics off.
 * EnableCharacterJoints toggles colliders, kinematic state and the PhysicsBone layer on the root
 * and joints. From 0.2 seconds after enabling, Update detaches the weapons so they fall.
 * RecoverPosAndRot puts the root and weapons back to their saved poses.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterJointConfigComponent : MonoBehaviour
{
	private const float SDropWeaponTime = 0.2f;

	public Rigidbody RootRigidbody = null;
	public bool		 JointsEnable = false;

	/// <summary>
	/// Filled by Init. It stays null when RootRigidbody is missing, and then EnableCharacterJoints
	/// skips both the root and the bones.
	/// </summary>
	[HideInInspector]
	public CharacterJoint[] mkAllJoint = null;

	public Rigidbody mkHeadJoint;

	public Transform[] WeaponSearchNode = null;
	/// <summary>
	/// Weapons found by the last Init. Only the first miCount entries of mkWeapBackupDataList are
	/// in use; any later entries are left over from earlier calls.
	/// </summary>
	int miCount = 0;
	float mfDropTimer = 0.0f;

	Vector3		mkRootPosBackup = Vector3.zero;
	Quaternion	mkRootRotBackup = Quaternion.identity;

	void Awake()
	{
		Init();
	}
	public void Init()
	{		
		// init parmeters
		mkAllJoint = null;
		if (RootRigidbody == null) { return; }

		// default value
		mkRootPosBackup	= RootRigidbody.transform.localPosition;
		mkRootRotBackup	= RootRigidbody.transform.localRotation;

		mkAllJoint = gameObject.GetComponentsInChildren<CharacterJoint>();

		// init 
		RootRigidbody.useGravity	= false;
		RootRigidbody.isKinematic	= true;

		// weapon
		miCount = 0;
		{
			if (WeaponSearchNode != null)
			{
				Transform kWeapon = null;
				WeaponBackupData kData = null;
				foreach (Transform trans in WeaponSearchNode)
				{
					for (int i = 0; i < trans.childCount; i++)
					{
						kWeapon = trans.GetChild(i);
						if (kWeapon.tag == "Weapon")
						{
							miCount++;
							// Reuses existing backup entries when Init runs again, so the list
							// does not grow. For example, a second Init that finds 2 weapons
							// overwrites entries 0 and 1.
							if (mkWeapBackupDataList.Count >= miCount)
							{
								kData = mkWeapBackupDataList[miCount-1];								
							}
							else
							{
								kData = new WeaponBackupData();
								mkWeapBackupDataList.Add(kData);
							}
							kData.Init(kWeapon, trans);
						}
					}
				}
			}

		}
	}
	void Update()
	{

		if (JointsEnable)
		{
			// Weapons drop only after SDropWeaponTime of ragdoll time has passed. From then on,
			// DropWeapon runs every frame while the joints stay enabled.
			if (mfDropTimer >= SDropWeaponTime)
			{
				for (int i = 0; i < miCount; i++)
				{
					mkWeapBackupDataList[i].DropWeapon();
				}
			}
			else
			{
				mfDropTimer += Time.deltaTime;
			}
		}
	}

	// data
	List<WeaponBackupData> mkWeapBackupDataList = new List<WeaponBackupData>();
	class WeaponBackupData
	{
		public Transform	mkWeapon;
		public Transform	mkRoot;

		public Vector3		mkLocalPos;
		public Quaternion	mkLocalRot;
		public Vector3		mkLocalScale;

		public void Init(Transform kWeapon, Transform kRoot)
		{
			mkWeapon = kWeapon;
			mkRoot = kRoot;

			if (mkWeapon != null)
			{
				mkLocalPos = mkWeapon.localPosition;
				mkLocalRot = mkWeapon.localRotation;
				mkLocalScale = mkWeapon.localScale;
			}

			SetPhysicsEnable(false);
		}

		public void DropWeapon()
		{
			if (mkWeapon == null || mkRoot == null) { return; }
			// Moves the weapon to the top of its holder's hierarchy so it falls apart from the
			// bones.
			mkWeapon.parent = mkRoot.root;
			SetPhysicsEnable(true);
		}

		// for weapon
		public void SetPhysicsEnable(bool bEnable)
		{
			if (mkWeapon.collider != null)
			{
				mkWeapon.collider.enabled = bEnable;
			}

			if (mkWeapon.rigidbody != null)
			{
				mkWeapon.rigidbody.detectCollisions = bEnable;
				mkWeapon.rigidbody.isKinematic = !bEnable;
				mkWeapon.rigidbody.useGravity = bEnable;
			}

			if (bEnable)
			{
				mkWeapon.gameObject.layer = LayerMask.NameToLayer("PhysicsBone");
			}
			else
			{
				mkWeapon.gameObject.layer = mkRoot.root.gameObject.layer;
			}
		}
		public void Reset()
		{
			if (mkWeapon == null || mkRoot == null) { return; }
			mkWeapon.parent			= mkRoot;
			mkWeapon.localPosition	= mkLocalPos;
			mkWeapon.localRotation	= mkLocalRot;
			mkWeapon.localScale		= mkLocalScale;

			SetPhysicsEnable(false);
		}
	};

	// set collider
	public void EnableCharacterJoints(bool bEnable)
	{
		JointsEnable = bEnable;

		if (mkAllJoint != null)
		{
			// root collider
			if (RootRigidbody != null)
			{
				RootRigidbody.collider.enabled = bEnable;
				RootRigidbody.useGravity = bEnable;
				RootRigidbody.isKinematic = !bEnable;
				RootRigidbody.detectCollisions = bEnable;
				if (bEnable)
				{
					RootRigidbody.gameObject.layer = LayerMask.NameToLayer("PhysicsBone");
				}
				else
				{
					RootRigidbody.gameObject.layer = transform.root.gameObject.layer;
				}
			}

			// bone collider
			for (int i = 0; i < mkAllJoint.Length; i++)
			{
				mkAllJoint[i].collider.enabled = bEnable;
				mkAllJoint[i].rigidbody.isKinematic = !bEnable;
				mkAllJoint[i].rigidbody.detectCollisions = bEnable;
				if (bEnable)
				{
					mkAllJoint[i].gameObject.layer = LayerMask.NameToLayer("PhysicsBone");
				}
				else
				{
					mkAllJoint[i].gameObject.layer = transform.root.gameObject.layer;
				}
			}
		}

		// weapon collider
		if (JointsEnable)
		{
			// Restarts the drop delay each time the ragdoll is enabled.
			mfDropTimer = 0.0f;
		}
		else
		{
			// On disable, weapons lose physics but stay where they are; RecoverPosAndRot is what
			// reparents them.
			for (int i = 0; i < miCount; i++)
			{
				mkWeapBackupDataList[i].SetPhysicsEnable(false);
			}
		}
	}
	/// <summary>
	/// Restores the root's local pose saved by Init and resets each tracked weapon to its holder
	/// and local pose. Expects Init to have found a RootRigidbody.
	/// </summary>
	public void RecoverPosAndRot()
	{		
		// roll back
		RootRigidbody.transform.localPosition = mkRootPosBackup;
		RootRigidbody.transform.localRotation = mkRootRotBackup;

		for (int i = 0; i < miCount; i++)
		{
			mkWeapBackupDataList[i].Reset();
		}
	}
}
