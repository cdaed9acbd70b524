/*
 * Loads skill definitions from an XML text resource and keeps a registry of runtime Skill
 * templates built from them. ParseData walks the root's skill nodes and builds a SkillData for
 * each, which builds its SkillActionData children. Each action looks up its server skill info and
 * derives timing points (cast, casting, rigidity, cancel, end) and AI attack ranges from that info
 * and its bullets. RegisterSkill then indexes each Skill by its ID and each action by its server
 * skill ID, and CreateSkill hands out clones of the stored template. Frame counts in the data
 * become seconds through FrameLength.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;

// 技能数据文本对象
namespace ly
{
	public class DBSkill : DBTextResource
	{
		/// <summary>
		/// One skill: its action list plus name-texture settings; mSkillID is not read from an
		/// attribute but taken from the first action's server skill info.
		/// </summary>
		[Serializable]
		public class SkillData : InitDataFromXml
		{
			public SkillData()
			{
				SkillNameTex = "";
				TexWidth = 100;
				TexHeight = 100;
			}

			public uint mSkillID;
			public string SkillNameTex = null;
			public int TexWidth;
			public int TexHeight;
			public List<SkillActionData> mSkillActionList;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void LoadFromXMLNode(XmlNode kXmlNode)
			{
				base.LoadFromXMLNode(kXmlNode);

				// Whatever size the base loader leaves here is halved and truncated, so the
				// default 100 becomes 50 and a value of 101 also becomes 50.
				TexWidth = (int)(TexWidth * 0.5f);
				TexHeight = (int)(TexHeight * 0.5f);

				// Capacity is the count of all child nodes, but only nodes named SkillAction are
				// kept, in document order, so index i here is action i of the skill.
				mSkillActionList = new List<SkillActionData>(kXmlNode.ChildNodes.Count);
				SkillActionData Action = null;
				foreach (XmlNode node in kXmlNode.ChildNodes)
				{
					if (node.Name == "SkillAction")
					{
						Action = new SkillActionData();
						Action.LoadFromXMLNode(node);
						mSkillActionList.Add(Action);
					}
				}
				
				//	填充
				if(mSkillActionList.Count == 0 || mSkillActionList[0] == null)
				{
					Debug.LogError("mSkillActionList[0] == null");
					return;
				}

				if(mSkillActionList[0].mkSkillInfo == null)
				{
					Debug.LogError("mSkillActionList[0].mkSkillInfo  == null");
					return;
				}

				mSkillID = mSkillActionList[0].mkSkillInfo.muiID;
			}
		}

		/// <summary>
		/// One action of a skill. Speeds default to 1 so the divisions below leave times unscaled,
		/// and EndTime and EndPoint start at -1 so UpdateEndPoint knows the end has not been
		/// computed yet.
		/// </summary>
		[Serializable]
		public class SkillActionData : InitDataFromXml
		{
			public SkillActionData()
			{
				CastingAnimation = string.Empty;
				ChangeStateFlags = 1;
				EndTime = -1;
				EndPoint = -1;
				CastSpeed = 1f;
				CastingSpeed = 1f;
				RigiditySpeed = 1f;
				EndingSpeed = 1f;
				HitedSpeed = 1f;
			}

			public Skill.SkillAction.ActionType Type;
			public float RigidityTime;
			public float RigidityPoint;
			public float CachePoint;
			public string SkillAnimation;
			public string CastingAnimation;
			public float BaseSpeed;
			public uint ChangeStateFlags;
			public float AttackRangeX;
			public float AttackRangeY;
			public float AttackZRangeX;
			public float AttackZRangeY;
			public float CastPoint;
			public float CastingPoint;
			public float EndTime;
			public float EndPoint;
			public float CastSpeed;
			public float CastingSpeed;
			public float RigiditySpeed;
			public float EndingSpeed;
			public float HitedSpeed;

			public DBSkillSev.SkillInfoSev mkSkillInfo;
			public List<AnimationEffectData> mkEffectDataList;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void LoadFromXMLNode(XmlNode kXmlNode)
			{
				base.LoadFromXMLNode(kXmlNode);

				mkEffectDataList = new List<AnimationEffectData>();
				foreach (XmlNode node in kXmlNode.ChildNodes)
				{
					if(node.Name == "AnimationEffect")
					{
						AnimationEffectData effectData = new AnimationEffectData();
						effectData.LoadFromXml(node);
						mkEffectDataList.Add(effectData);
					}
				}
			}

			/// <summary>
			/// Reads the attributes that need derived values; the AI range keys are removed from
			/// the map by hand, and the result comes from the base implementation once this code is
			/// done.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected override bool LoadCustomData(XmlNode kXmlNode, Dictionary<string,XmlAttribute> kLastIniAttributes)
			{
				XmlAttribute attr = PopAttributeFromMap("SkillIDSev", kLastIniAttributes);
				if (attr != null)
				{
					uint skillID = DBTextResource.ParseUI(attr.Value);
					mkSkillInfo = DBManager.GetInstance().GetDB<DBSkillSev>().GetSkillInfo(skillID);

					// Cast and casting points are times in seconds. With mfForwardTime 0.5 and
					// CastSpeed 1, CastPoint is 0.5; with mfCastingTime 1.0 and CastingSpeed 2,
					// CastingPoint is 0.5 + 0.5 = 1.0.
					CastPoint = mkSkillInfo.mfForwardTime / CastSpeed;
					CastingPoint = mkSkillInfo.mfCastingTime / CastingSpeed + CastPoint;

					// Bullet bounds are recomputed per bullet, while xMin/zMin start at positive
					// infinity and xMax/zMax at 0 so the loop below can widen them to cover every
					// bullet.
					float bulletXMin = 0f, bulletXMax = 0f, xMin = float.PositiveInfinity, xMax = 0f;
					float bulletZMin = 0f, bulletZMax = 0f, zMin = float.PositiveInfinity, zMax = 0f;

					float p = 0;

					XmlAttribute xMinNode = null;
					kLastIniAttributes.TryGetValue("AICastRange_x_min", out xMinNode);
					kLastIniAttributes.Remove("AICastRange_x_min");

					XmlAttribute xMaxNode = null;
					kLastIniAttributes.TryGetValue("AICastRange_x_max", out xMaxNode);
					kLastIniAttributes.Remove("AICastRange_x_max");

					XmlAttribute zMinNode = null;
					kLastIniAttributes.TryGetValue("AICastRange_z_min", out zMinNode);
					kLastIniAttributes.Remove("AICastRange_z_min");

					XmlAttribute zMaxNode = null;
					kLastIniAttributes.TryGetValue("AICastRange_z_max", out zMaxNode);
					kLastIniAttributes.Remove("AICastRange_z_max");

					// Explicit AI ranges are used only when both X bounds are given; missing Z
					// bounds default to -5 and 5. An inverted pair is only logged, not swapped.
					if (null != xMinNode && null != xMaxNode)
					{
						xMin = DBTextResource.ParseF_s(xMinNode.Value, 0.0f);
						xMax = DBTextResource.ParseF_s(xMaxNode.Value, 10.0f);
						if (xMin > xMax)
						{
							Debug.LogError("AI施法X轴，最小值大于最大值");
						}

						if (zMinNode != null)
						{
							zMin = DBTextResource.ParseF_s(zMinNode.Value, -5.0f);
						}
						else
						{
							zMin = -5.0f;
						}

						if (zMaxNode != null)
						{
							zMax = DBTextResource.ParseF_s(zMaxNode.Value, 5.0f);
						}
						else
						{
							zMax = 5.0f;
						}

						if (zMin > zMax)
						{
							Debug.LogError("AI施法Z轴，最小值大于最大值");
						}

					}
					else
					{
						// Without explicit ranges, the range is the union of the space each bullet
						// can cover, measured from the caster along X (forward) and Z.
						foreach (DBBulletSev.BulletInfo bullet in mkSkillInfo.mkSpellInfo.mkBulletInfos)
						{	
							// For target type 2 each bullet covers 0 to infinity on both axes, so
							// X width is later capped at 10 by the clamp below.
							if(mkSkillInfo.mkSpellInfo.mbtTargetType == 2)
							{
								bulletXMin = 0;
								bulletXMax = float.PositiveInfinity;
								bulletZMin = 0;
								bulletZMax = float.PositiveInfinity;
							}
							else
							{
								// Start distance includes forward movement until the bullet fires.
								// If it fires after CastPoint and is not bound to the caster,
								// casting-phase movement is added, capped at the casting time:
								// CastPoint 0.5, bullet CastPoint 0.8, casting speed 2 adds 0.3 ×
								// 2 = 0.6.
								float startPos = bullet.StartDis + mkSkillInfo.mfForwardSpeed * bullet.CastPoint;
								if (bullet.CastPoint > CastPoint && 
									bullet.MoveType != Skill.AttackInstance.InstanceMoveType.IMT_BindSelf)
								{
									startPos += Mathf.Min(bullet.CastPoint - CastPoint, mkSkillInfo.mfCastingTime) * mkSkillInfo.mfCastingSpeed;
								}

								Vector3 s, d;

								s = new Vector3(startPos, bullet.StartDisY, bullet.StartDisZ);

								d = s;
								switch (bullet.MoveType)
								{
									case Skill.AttackInstance.InstanceMoveType.IMT_Direction:
										Vector3 v = new Vector3(bullet.FlyDirX, bullet.FlyDirY, bullet.FlyDirZ);
										d += v * bullet.FlySpeed * bullet.LifeTime;
										break;
									// A bullet bound to the caster moves with it: forward speed
									// for the part of the forward phase still left, then casting
									// speed for the rest of its life, at most the casting time.
									// Other action types leave the end point at the start.
									case Skill.AttackInstance.InstanceMoveType.IMT_BindSelf:
										if(Type == Skill.SkillAction.ActionType.AT_NORMAL)
										{
											float castBase = Mathf.Max(0, CastPoint - bullet.CastPoint);
											d += mkSkillInfo.mfForwardSpeed * castBase * Vector3.right + mkSkillInfo.mfCastingSpeed * (Mathf.Min(bullet.LifeTime - castBase, mkSkillInfo.mfCastingTime)) * Vector3.right;
										}
										break;
								}

								// Fireball bounds are padded by the ball radius on both ends of
								// its path.
								if (bullet.BulletType == Skill.AttackInstanceType.AIT_FireBall)
								{
									bulletXMin = -bullet.BallRadius + startPos;
									bulletXMax = d.x + bullet.BallRadius;

									bulletZMin = -bullet.BallRadius + s.z;
									bulletZMax = d.z + bullet.BallRadius;
								}
								else
								{
									bulletXMin = startPos;
									bulletZMin = s.z;

									// 直线无限长
									Vector3 v = new Vector3(bullet.FlyDirX, bullet.FlyDirY, bullet.FlyDirZ);
									d += v * 1000.0f;

									bulletXMax = d.x;

									bulletZMax = d.z;
								}
							}

							// A bullet flying toward negative X or Z gives min above max; swapping
							// keeps each pair ordered before it widens the overall range.
							if(bulletXMin > bulletXMax)
							{
								p = bulletXMin;
								bulletXMin = bulletXMax;
								bulletXMax = p;
							}

							if (bulletZMin > bulletZMax)
							{
								p = bulletZMin;
								bulletZMin = bulletZMax;
								bulletZMax = p;
							}

							if (xMin > bulletXMin)
							{
								xMin = bulletXMin;
							}

							if (xMax < bulletXMax)
							{
								xMax = bulletXMax;
							}

							if (zMin > bulletZMin)
							{
								zMin = bulletZMin;
							}

							if (zMax < bulletZMax)
							{
								zMax = bulletZMax;
							}
						}
					}

					// AttackRangeX is the near edge and AttackRangeY the width, capped at 10. For
					// types other than 2 the width is trimmed by 20% on each side: xMin 2, xMax 8
					// gives width 6, offset 1.2, so AttackRangeX 3.2 and AttackRangeY 3.6.
					AttackRangeX = xMin;
					AttackRangeY = xMax - xMin;
					AttackRangeY = Mathf.Min(10,AttackRangeY);

					{
						if(mkSkillInfo.mkSpellInfo.mbtTargetType != 2)
						{
							float xOffset = AttackRangeY * 0.2f;
							AttackRangeX += xOffset;
							AttackRangeY -= xOffset*2.0f;
						}

						AttackZRangeX = zMin;
						AttackZRangeY = zMax - zMin;
					}
				}

				// 僵直
				attr = PopAttributeFromMap("RigidityFrame", kLastIniAttributes);
				if (attr != null)
				{
					float f = DBTextResource.ParseF(attr.Value);
					// Rigidity is counted from the end of the forward phase, so the forward time
					// is subtracted from the frame time; this uses mkSkillInfo set from SkillIDSev
					// above. At 30 frames about 1 s, minus mfForwardTime 0.5, gives 0.5.
					RigidityTime = f * DBSkill.FrameLength - mkSkillInfo.mfForwardTime;
					// The rigidity point adds the casting length only when the casting clip
					// differs from the skill clip, since a shared clip already contains that span.
					RigidityPoint = RigidityTime  / RigiditySpeed + ((SkillAnimation != CastingAnimation ? GetCastingLength() : 0)) + CastPoint; 
				}
				// 可取消
				attr = PopAttributeFromMap("CacheFrame", kLastIniAttributes);
				if (attr != null)
				{
					float f = DBTextResource.ParseF(attr.Value);
					CachePoint = f * DBSkill.FrameLength;
					// Only cancel points after the cast point are shifted by the separate casting
					// clip; without CacheFrame the action becomes cancelable at the rigidity
					// point, 0 if RigidityFrame was absent.
					if (CachePoint > CastPoint)
					{
						CachePoint += ((SkillAnimation != CastingAnimation ? GetCastingLength() : 0));
					}
				}
				else
				{
					CachePoint = RigidityPoint;
				}

				return base.LoadCustomData(kXmlNode, kLastIniAttributes);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public float GetCastingLength()
			{
				return CastingPoint - CastPoint;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void UpdateEndPoint(float fAnimationLength)
			{
				if(EndPoint<0)
				{
					EndTime = fAnimationLength - mkSkillInfo.mfForwardTime - RigidityTime;
					EndPoint = RigidityPoint +  EndTime/ EndingSpeed;
				}
			}
		}

		/// <summary>
		/// Locates an action: uiID is the owning skill's ID, iIndex the action's position in that
		/// skill.
		/// </summary>
		[Serializable]
		public class IDToSkillInfo
		{
			public uint uiID;
			public int iIndex;
		}

		[Serializable]
		public class AnimationEffectData : AnimationEffect.InitData
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void LoadFromXml(XmlNode kNode)
			{
				DBTextResource.InitDataFromXml.SLoadFromXMLNode(this, kNode, LoadFromCustom);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected bool LoadFromCustom(XmlNode kXmlNode, Dictionary<string,XmlAttribute> kLastIniAttributes)
			{    
				XmlAttribute attr = DBTextResource.InitDataFromXml.PopAttributeFromMap("OffsetX", kLastIniAttributes);
				if(attr != null)
				{
					OffsetX = DBTextResource.ParseF(attr.Value);
				}

				attr = DBTextResource.InitDataFromXml.PopAttributeFromMap("OffsetY", kLastIniAttributes);
				if(attr != null)
				{
					OffsetY = DBTextResource.ParseF(attr.Value);
				}

				attr = DBTextResource.InitDataFromXml.PopAttributeFromMap("OffsetZ", kLastIniAttributes);
				if(attr != null)
				{
					OffsetZ = DBTextResource.ParseF(attr.Value);
				}

				attr = DBTextResource.InitDataFromXml.PopAttributeFromMap("StartFrame", kLastIniAttributes);
				if (attr != null)
				{
					// Frame numbers become seconds, so StartFrame 15 becomes about 0.5 s.
					StartTime = DBTextResource.ParseF(attr.Value) * DBSkill.FrameLength;
				}

				attr = DBTextResource.InitDataFromXml.PopAttributeFromMap("EndFrame", kLastIniAttributes);
				if (attr != null)
				{
					EndTime = DBTextResource.ParseF(attr.Value) * DBSkill.FrameLength;
				}

				return false;
			}
		}

		//每一帧的秒数
		private const float FrameLength = 0.033333335f;
		
		/// <summary>
		/// Set by the constructor, so GetInstance returns the most recently constructed DBSkill, or
		/// null before any exists.
		/// </summary>
		private static DBSkill mkInstance = null;

		// 技能属性
		private Dictionary<uint, SkillData> mkSkillDataMap = null;
		
		/// <summary>
		/// Keyed by each action's server skill ID, filled in RegisterSkill.
		/// </summary>
		private Dictionary<uint, IDToSkillInfo> mkID2SkillInfoMap = null;

		/// <summary>
		/// Template skills keyed by SkillID; callers get clones through CreateSkill, not these
		/// objects.
		/// </summary>
		private Dictionary<uint, Skill> mSkillMap = null;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DBSkill GetInstance()
		{
			return mkInstance;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DBSkill(string strName, string strPath) 
			: base(strName, strPath)
		{
			mSkillMap = new Dictionary<uint, Skill>();
			
			mkInstance = this;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void DoUnload()
		{
			// Clears the maps that ParseData and RegisterSkill filled; the two data maps exist
			// only after ParseData found a root element.
			mkID2SkillInfoMap.Clear();
			mkSkillDataMap.Clear();
			mSkillMap.Clear();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void SaveToBinaryFile()
		{

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ParseBinaryFile(string binaryFileName)
		{

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ParseData(string strData)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strData);
			
			XmlElement root = doc.DocumentElement;
			
			if (root != null)
			{
				// Both maps are rebuilt on each parse; mSkillMap, created in the constructor, is
				// not reset here.
				mkSkillDataMap = new Dictionary<uint, SkillData>(root.ChildNodes.Count);
				mkID2SkillInfoMap = new Dictionary<uint, IDToSkillInfo>();

				SkillData skillData;
				foreach (XmlNode skillNode in root.ChildNodes)
				{
					// Tag names are compared in lower case, so Skill and SKILL both count; comment
					// nodes are skipped and any other node is logged.
					if (skillNode.Name.ToLower() == "skill")
					{
						skillData = new SkillData();
						skillData.LoadFromXMLNode(skillNode);
						// Dictionary.Add throws on a second skill with the same mSkillID,
						// including two skills left at 0 by a missing first action.
						mkSkillDataMap.Add(skillData.mSkillID, skillData);
						RegisterSkill(new Skill(skillData));
					}
					else if (skillNode.Name.ToLower() != "#comment")
					{
						Game.GetInstance().LogError("非法节点[" + skillNode.Name + "]");
					}
				}
				doc = null;
				return;
			}

			Game.GetInstance().LogError("技能加载失败！");
		}

		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void RegisterSkill(Skill skill)
		{
			Skill oldSkill = null;
			// A skill whose ID is already registered is only warned about, and its actions are not
			// indexed.
			if (!mSkillMap.TryGetValue(skill.SkillID, out oldSkill))
			{
				mSkillMap.Add(skill.SkillID, skill);
				IDToSkillInfo kIDToSkillInfo = null;
				for(int i = 0; i < skill.GetSkillActionCount(); i++)
				{
					Skill.SkillAction kAction = skill.GetAction(i);
					if(kAction != null)
					{
						kIDToSkillInfo = new IDToSkillInfo();
						kIDToSkillInfo.uiID = skill.SkillID;
						kIDToSkillInfo.iIndex = i;

						// Add throws if two actions anywhere share a server skill ID, so each
						// server ID must belong to exactly one action.
						mkID2SkillInfoMap.Add(kAction.mkActionData.mkSkillInfo.muiID, kIDToSkillInfo);
					}
					else
					{
						Debug.LogError(string.Format("SkillAction不可能为空 skill[{0}] action[{1}]", skill.SkillID, i));
					}
				}
			}
			else
			{
				Game.GetInstance().LogWarning("Skill has already been registed! SkillID:" + skill.SkillID);
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDToSkillInfo GetID2SkillInfo(uint uiSkillID)
		{
			IDToSkillInfo kIDToSkillInfo = null;
			// Returns null for an unknown server skill ID.
			if(mkID2SkillInfoMap.TryGetValue(uiSkillID, out kIDToSkillInfo))
			{
				return kIDToSkillInfo;
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SkillData GetSkillData(uint uiID)
		{
			SkillData skillData = null;
			if (mkSkillDataMap.TryGetValue(uiID, out skillData))
			{
				return skillData;
			}
			
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Skill CreateSkill(uint skillID, Actor kOwner)
		{
			Skill skill = null;
			// Returns a clone bound to kOwner, so the template in mSkillMap is not handed out;
			// null if the ID was never registered.
			if (mSkillMap.TryGetValue(skillID, out skill))
			{
				return (skill.Clone(kOwner));
			}
			
			return null;
		}


	}
}
