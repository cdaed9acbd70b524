/*
 * Creates and places one effect object described by an InitData once Update sees the time reach
 * StartTime. The object is either a bare GameObject or an instance from EffectManager's emitter
 * for the prefab. InitObject binds audio, positions it, and attaches a DestroyByTimeComponent
 * whose end callback leads back to OnObjectDestroy. The mbIsInited flag is set on creation and
 * cleared on destroy, which limits creation to once per object lifetime.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly
{
	public class AnimationEffect
	{
		/// <summary>
		/// Settings for one effect; the binary writer and reader must keep the same field order,
		/// since the stream stores no field names.
		/// </summary>
		public class InitData
		{
			public string Prefab;

			public string Audio;

			public string BindNode;

			public float OffsetX;

			public float OffsetY;

			public float OffsetZ;

			public float StartTime;

			public float EndTime;

			public bool IsLoop;

			public bool ShakeCamera;

			public bool InWorld;

			public bool IsAutoScale;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public InitData()
			{
				Prefab = string.Empty;
				Audio = string.Empty;
				BindNode = string.Empty;
				IsAutoScale = true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public InitData Clone()
			{
				return MemberwiseClone() as InitData;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
			{
				// Null strings are written as empty, so reading them back yields empty strings,
				// never null.
				binWriter.Write((Prefab == null) ? string.Empty : Prefab);
				binWriter.Write((Audio == null) ? string.Empty : Audio);
				binWriter.Write((BindNode == null) ? string.Empty : BindNode);
				binWriter.Write(OffsetX);
				binWriter.Write(OffsetY);
				binWriter.Write(OffsetZ);
				binWriter.Write(StartTime);
				binWriter.Write(EndTime);
				binWriter.Write(IsLoop);
				binWriter.Write(ShakeCamera);
				binWriter.Write(InWorld);
				binWriter.Write(IsAutoScale);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ReadFromBinaryReader(ref BinaryReader binReader)
			{
				// Reads in exactly the write order; any other layout would misalign every later
				// field.
				Prefab = binReader.ReadString();
				Audio = binReader.ReadString();
				BindNode = binReader.ReadString();
				OffsetX = binReader.ReadSingle();
				OffsetY = binReader.ReadSingle();
				OffsetZ = binReader.ReadSingle();
				StartTime = binReader.ReadSingle();
				EndTime = binReader.ReadSingle();
				IsLoop = binReader.ReadBoolean();
				ShakeCamera = binReader.ReadBoolean();
				InWorld = binReader.ReadBoolean();
				IsAutoScale = binReader.ReadBoolean();
			}
		}

		private InitData mkData;

		private GameObject mkTarget;

		public GameObject mkEffectObject;

		private DestroyByTimeComponent.EndCallBack mkEndCallBack;

		private bool mbIsInited;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AnimationEffect(InitData kData, GameObject kTarget = null, DestroyByTimeComponent.EndCallBack kEnd = null)
		{
			mkData = kData;
			mkTarget = kTarget;
			ResetCallback(kEnd);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResetCallback(DestroyByTimeComponent.EndCallBack kEnd)
		{
			mkEndCallBack = kEnd;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitEffectObject()
		{
			// Stops repeat creation from later Update calls while mkEffectObject is still null,
			// for example before the emitter has called InitObject.
			if (mbIsInited)
			{
				return;
			}
			mbIsInited = true;
			// An empty prefab name still yields an object that gets audio, placement and a timed
			// destroy.
			if (mkData.Prefab == string.Empty)
			{
				InitObject(new GameObject("AnimationEffect"));
			}
			else
			{
				EffectManager instance = EffectManager.GetInstance();
				string prefab = mkData.Prefab;
				instance.GetEffectEmitter(prefab).CreateInstance(InitObject);
			}
			if (mkData.ShakeCamera)
			{
				Game.GetInstance().MainInterface.GetCameraControl().ShakeY();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BindAudio(GameObject kObject)
		{
			if (mkData.Audio != string.Empty)
			{
				EffectManager.BindAudio(new EffectManager.AudioData(kObject, mkData.Audio, mkData.IsLoop));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitObject(GameObject kGameobject)
		{
			mkEffectObject = kGameobject;
			BindAudio(kGameobject);
			// InWorld places the object without parenting, so it does not follow the target
			// afterwards.
			if (mkData.InWorld)
			{
				if (mkData.BindNode == string.Empty)
				{
					if (mkTarget == null)
					{
						// With no target the offsets are an absolute world position: offsets (1,
						// 2, 0) put the effect at (1, 2, 0).
						Vector3 position = mkEffectObject.transform.position;
						position.x = mkData.OffsetX;
						position.y = mkData.OffsetY;
						position.z = mkData.OffsetZ;
						mkEffectObject.transform.position = position;
					}
					else
					{
						Vector3 vector = default(Vector3);
						vector = mkTarget.transform.position;
						vector.x += mkData.OffsetX;
						vector.y += mkData.OffsetY;
						vector.z += mkData.OffsetZ;
						mkEffectObject.transform.position = vector;
						mkEffectObject.transform.rotation = mkTarget.transform.rotation;
					}
				}
				else if (mkTarget != null)
				{
					// Transform.Find searches the target's children by name or path; if nothing
					// matches, the effect keeps its created position.
					Transform transform = mkTarget.transform.Find(mkData.BindNode);
					if (transform != null)
					{
						Vector3 vector2 = default(Vector3);
						vector2 = transform.position;
						vector2.x += mkData.OffsetX;
						vector2.y += mkData.OffsetY;
						vector2.z += mkData.OffsetZ;
						mkEffectObject.transform.position = vector2;
						mkEffectObject.transform.rotation = transform.rotation;
						if (mkData.IsAutoScale)
						{
							mkEffectObject.transform.localScale = Vector3.one;
						}
					}
				}
			}
			else
			{
				// Attached mode parents the effect to the named node, or to the target itself when
				// BindNode is empty; with no target it stays unparented where it was created.
				Transform transform2 = null;
				if (!mkData.BindNode.Equals(string.Empty) && mkTarget != null)
				{
					transform2 = mkTarget.transform.Find(mkData.BindNode);
				}
				else if (mkTarget != null)
				{
					transform2 = mkTarget.transform;
				}
				if (transform2 != null)
				{
					Vector3 vector3 = default(Vector3);
					vector3 = transform2.position;
					vector3.x += mkData.OffsetX;
					vector3.y += mkData.OffsetY;
					vector3.z += mkData.OffsetZ;
					mkEffectObject.transform.position = vector3;
					// Position is set before parenting, and assigning parent keeps the world
					// position, so the offset stays in world axes.
					mkEffectObject.transform.parent = transform2;
					mkEffectObject.transform.rotation = transform2.rotation;
					if (mkData.IsAutoScale)
					{
						mkEffectObject.transform.localScale = Vector3.one;
					}
				}
			}
			// Every path ends here, so each created object gets EndTime as its TimeCount and
			// OnObjectDestroy as its end callback.
			DestroyByTimeComponent destroyByTimeComponent = mkEffectObject.AddComponent<DestroyByTimeComponent>();
			destroyByTimeComponent.TimeCount = mkData.EndTime;
			destroyByTimeComponent.AddEndCallBack(new DestroyByTimeComponent.EndCallBackInfo(OnObjectDestroy, mkEffectObject));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update(float fTime)
		{
			// Creation waits until fTime reaches StartTime: with StartTime 0.5, a call with 0.3
			// does nothing and one with 0.5 or later creates.
			if (fTime >= mkData.StartTime && mkEffectObject == null)
			{
				InitEffectObject();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnObjectDestroy(object kObj)
		{
			// Clearing the flag lets a later Update create the effect again once mkEffectObject
			// compares equal to null, as Unity's == reports for destroyed objects.
			mbIsInited = false;
			// Effects made without an end callback (the actors' own) have none to call.
			if (mkEndCallBack != null)
			{
				mkEndCallBack(kObj);
			}
		}
	}
}
