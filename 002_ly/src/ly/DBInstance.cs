/*
 * Loads instance definitions from an XML text resource into two ID-keyed maps, one for regular
 * instances and one for arena instances, routing each entry by its numeric type through the Game
 * checks. ParseData walks the root's children. A regular entry then descends ParseInstance,
 * ParseHard, ParseLevel, ParseSection, and ParseCamp or ParseCross, building the nested
 * Hard/Level/Section/Camp tree. Hooks and item lists are read along the way. Coordinates and
 * ranges are scaled by mUnitScale at parse time. The query methods only read the two maps, and
 * DoUnload empties them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

using zenvodor.app;
using zenvodor.app.scene;

namespace ly
{
	public class DBInstance : DBTextResource
	{
		/// <summary>
		/// Multiplier applied to each coordinate and range read from the XML, so a raw value of 250
		/// becomes 2.5 world units.
		/// </summary>
		public const float		mUnitScale			= 0.01f;	// 1/100

		/// <summary>
		/// Arena entries keyed by their ID attribute and held apart from mInstances; ParseData puts
		/// an entry into at most one of the two maps.
		/// </summary>
		protected Dictionary<uint, ArenaInstance> mArenaInstances;

		/// <summary>
		/// Regular instances keyed by ID; a repeated ID in the XML makes Dictionary.Add throw
		/// during ParseData.
		/// </summary>
		protected Dictionary<uint, Instance>	mInstances;
		/// <summary>
		/// Hands out the live dictionary itself, so a caller that modifies it changes the loaded
		/// data for everyone.
		/// </summary>
		public Dictionary<uint, Instance> Instances
		{
			get { return mInstances; }
		}

		/// <summary>
		/// Returns null when the ID is not loaded, since TryGetValue leaves the out value at its
		/// default.
		/// </summary>
		public Instance GetInstance(uint instanceId)
		{
			Instance ret = null;
			mInstances.TryGetValue(instanceId, out ret);
			return ret;
		}

		/// <summary>
		/// Linear scan comparing mType; returns a new list, which is empty when nothing matches.
		/// Arena instances are not searched.
		/// </summary>
		public List<Instance> GetInstancesByType(int type)
		{
			List<Instance> ret = new List<Instance>();
			foreach(Instance inst in mInstances.Values)
			{
				if(inst.mType == type)
				{
					ret.Add(inst);
				}
			}

			return ret;
		}

		/// <summary>
		/// Same null-on-miss lookup as GetInstance, but over the arena map.
		/// </summary>
		public ArenaInstance GetArenaInstance(uint instId)
		{
			ArenaInstance ret = null;
			mArenaInstances.TryGetValue(instId, out ret);
			return ret;
		}

		/// <summary>
		/// Both maps are created here, so lookups made before any data is parsed return null or
		/// empty results.
		/// </summary>
		public DBInstance(string strName, string strPath)
			: base(strName, strPath)
		{
			mInstances = new Dictionary<uint, Instance>();
			mArenaInstances = new Dictionary<uint, ArenaInstance>();
		}

		/// <summary>
		/// Clears the maps but keeps the same dictionary objects, so a reference taken from
		/// Instances sees the emptied map.
		/// </summary>
		public override void DoUnload()
		{
			mInstances.Clear();
			mArenaInstances.Clear();
		}

		//获取关卡怪物信息
		public List<uint> GetInstanceMonsterTypeIDs(uint idInstance)
		{
			// Walks every hard, level, section and camp of the instance, collecting initial
			// monster types and add-monster types alike. Contains keeps each ID once, in
			// first-seen order. An unknown instance gives an empty list.
			List<uint> ret = new List<uint>();
			Instance inst = null;
			if (mInstances.TryGetValue(idInstance, out inst))
			{
				foreach (Instance.Hard hard in inst.mHards)
                {
                    foreach (Instance.Hard.Level level in hard.mLevels.Values)
                    {
                        foreach (Instance.Hard.Level.Section section in level.mSections.Values)
                        {
                            foreach (Instance.Hard.Level.Section.Camp camp in section.mCamps.Values)
                            {
                                foreach (Instance.Hard.Level.Section.Camp.InitMonster mon in camp.mInitMonsters)
                                {
                                    if (!ret.Contains(mon.mTypeID))
                                    {
                                        ret.Add(mon.mTypeID);
                                    }
                                }

                                foreach (uint typeID in camp.mAddMonsterTypeIDs)
                                {
                                    if (!ret.Contains(typeID))
                                    {
                                        ret.Add(typeID);
                                    }
                                }
                            }
                        }
                    }
                }
			}

			return ret;
		}

		/// <summary>
		/// Reads only the first hard, and only initial monsters, not mAddMonsterTypeIDs. An unknown
		/// instance or level gives an empty list. Example: camps spawning types 5, 7 and 7, 9 give
		/// [5, 7, 9].
		/// </summary>
		public List<uint> GeSectionMonsterTypeIDs(uint idInstance, int levelid, int sectionid)
		{
			List<uint> ret = new List<uint>();
			Instance inst = null;
			Instance.Hard.Level instlvl = null;
			// The && short-circuits, so mHards is touched only once the instance is found; the
			// instance must then have at least one hard.
			if (mInstances.TryGetValue(idInstance, out inst) 
				&& inst.mHards[0].mLevels.TryGetValue(levelid, out instlvl))
			{
				Instance.Hard.Level.Section instSection = instlvl.GetSection(sectionid);
				foreach (Instance.Hard.Level.Section.Camp camp in instSection.mCamps.Values)
				{
					foreach (Instance.Hard.Level.Section.Camp.InitMonster mon in camp.mInitMonsters)
					{
						if (!ret.Contains(mon.mTypeID))
						{
							ret.Add(mon.mTypeID);
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// The root must be an "instances" element. Children named "instance", compared
		/// case-insensitively, are routed by type, and any other children are ignored.
		/// </summary>
		protected override void ParseData(string strData)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(strData);
			XmlNode nodeRoot = xml.SelectSingleNode("instances");

			foreach (XmlNode node in nodeRoot.ChildNodes)
			{
				if (node.Name.ToLower() == "instance")
				{
					XmlElement element = node as XmlElement;
					// int.Parse throws on a missing or non-numeric type, which aborts the rest of
					// the parse.
					InstanceRuleType type = (InstanceRuleType)((int.Parse(element.GetAttribute("type"))));
					// The instance check runs first, so a type accepted by both Game checks is
					// stored only as a regular instance.
					if (Game.IsInstanceType(type))
					{
						Instance objRes = ParseInstance(node);
						if(objRes != null)
                        {
							// Add throws on a repeated ID, which stops the remaining entries from
							// loading.
							mInstances.Add(objRes.mID, objRes);
						}
					}
					else if (Game.IsArenaInstanceType(type))		//竞技场关卡是独立开来的	
					{
						ArenaInstance CI = ParseArenaInstance(node);
						if (CI != null)
						{
							mArenaInstances.Add(CI.mID,CI);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the BaseInstance attributes, then an optional "positions" child listing spawn
		/// points. mPos and mDir are filled in step, so index i of each describes the same point.
		/// </summary>
		private ArenaInstance ParseArenaInstance(XmlNode node)
		{
			XmlElement element;
			element = node as XmlElement;
			if(element == null)
				return null;

			ArenaInstance arenaInstanceData = new ArenaInstance();

			string strID = element.GetAttribute("ID");
			// ID and type use Parse and throw when absent or malformed; level uses TryParse and
			// stays 0 on failure.
			arenaInstanceData.mID = uint.Parse(strID);

			strID = element.GetAttribute("type");
			arenaInstanceData.mType = int.Parse(strID);

			string strName = element.GetAttribute("name");
			arenaInstanceData.mName = strName;

			strID = element.GetAttribute("scene");
			arenaInstanceData.mSceneName = strID;
		
			strID = element.GetAttribute("level");
			int.TryParse(strID, out arenaInstanceData.mLevel);

			
			// Example: range_min_x 100 and range_max_x 500 become 1.0 and 5.0, giving a Rect
			// starting at x 1.0 with width 4.0.
			float minX = float.Parse(element.GetAttribute("range_min_x"), CultureInfo.InvariantCulture) * mUnitScale;
			float maxX = float.Parse(element.GetAttribute("range_max_x"), CultureInfo.InvariantCulture) * mUnitScale;
			float minY = float.Parse(element.GetAttribute("range_min_y"), CultureInfo.InvariantCulture) * mUnitScale;
			float maxY = float.Parse(element.GetAttribute("range_max_y"), CultureInfo.InvariantCulture) * mUnitScale;
			// Rect takes x, y, width and height, so the max values are turned into sizes; a max
			// below its min yields a negative size.
			arenaInstanceData.mRange = new Rect(minX, minY, maxX - minX, maxY - minY);

			arenaInstanceData.desc = element.GetAttribute("desc");
			
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.Name.ToLower() == "positions")
				{
					// The lists are created only when a positions element exists, so an arena
					// without one keeps mPos and mDir null.
					arenaInstanceData.mPos = new List<Vector2>();
					arenaInstanceData.mDir = new List<byte>();
					foreach(XmlNode pos in child.ChildNodes)
					{
						element = pos as XmlElement;
						// Returning null here drops the whole arena entry, and ParseData then
						// skips it.
						if(element == null)
							return null;
	
						Vector2 mPos = new Vector2();
						float x;
						float y;
						// AllowThousands with the invariant culture accepts "1,250" as 1250. A
						// failed parse leaves 0, which puts the point at the origin after scaling.
						float.TryParse(element.GetAttribute("x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
						float.TryParse(element.GetAttribute("y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
						mPos.x =x;
						mPos.y = y;
						mPos *= mUnitScale;
						arenaInstanceData.mPos.Add(mPos);
						byte dir;
						// A missing or unparsable dir, including anything above 255, becomes 0.
						byte.TryParse(element.GetAttribute("dir"), out dir);
						arenaInstanceData.mDir.Add(dir);
					}
				}
			}

			return arenaInstanceData;
		}

		/// <summary>
		/// Fills the shared fields exactly as ParseArenaInstance does, then adds each child named
		/// "hard" (case-sensitive) through ParseHard, in document order. mHards starts empty, so an
		/// instance without hards has a zero-length list.
		/// </summary>
		private Instance ParseInstance(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if(element == null)
				return null;

			Instance instanceData = new Instance();
			instanceData.mHards = new List<Instance.Hard>();
			
			string strID = element.GetAttribute("ID");
			instanceData.mID = uint.Parse(strID);

			strID = element.GetAttribute("type");
			instanceData.mType = int.Parse(strID);

			string strName = element.GetAttribute("name");
			instanceData.mName = strName;

			strID = element.GetAttribute("scene");
			instanceData.mSceneName = strID;

			strID = element.GetAttribute("level");
			int.TryParse(strID, out instanceData.mLevel);

			float minX = float.Parse(element.GetAttribute("range_min_x"), CultureInfo.InvariantCulture) * mUnitScale;
			float maxX = float.Parse(element.GetAttribute("range_max_x"), CultureInfo.InvariantCulture) * mUnitScale;
			float minY = float.Parse(element.GetAttribute("range_min_y"), CultureInfo.InvariantCulture) * mUnitScale;
			float maxY = float.Parse(element.GetAttribute("range_max_y"), CultureInfo.InvariantCulture) * mUnitScale;
			instanceData.mRange = new Rect(minX, minY, maxX - minX, maxY - minY);

			instanceData.desc = element.GetAttribute("desc");

            string ac = element.GetAttribute("active_collision");
            if (ac == null)
            {
                ac = string.Empty;
            }
            // After this step mActiveCollision is never null, even when the attribute is absent.
            instanceData.mActiveCollision = ac;

            foreach (XmlNode child in node.ChildNodes)
			{
				if(child.Name == "hard")
				{
					Instance.Hard hard = ParseHard(child);
					if(hard != null)
						instanceData.mHards.Add(hard);
				}
			}

			return instanceData;
		}

		/// <summary>
		/// Reward and rule attributes use TryParse, so absent ones default to 0 or false. Children
		/// are then dispatched by name: "level" goes into mLevels keyed by level ID, "hook" into
		/// mHook, and "items" into itemTypeIds.
		/// </summary>
		private Instance.Hard ParseHard(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if(element == null)
				return null;

			Instance.Hard hardData = new Instance.Hard();
			hardData.mLevels = new Dictionary<int, Instance.Hard.Level>();

			string strID = element.GetAttribute("ID");
			hardData.mID = int.Parse(strID);

			string strName = element.GetAttribute("name");
			hardData.mName = strName;

            strID = element.GetAttribute("reward_value_gold");
            int.TryParse(strID, out hardData.mAllLottryNeedGold);

            strID = element.GetAttribute("player_exp");
			int.TryParse(strID, out hardData.player_exp);

			strID = element.GetAttribute("silver");
			int.TryParse(strID, out hardData.silver);
			strID = element.GetAttribute("honor");
			int.TryParse(strID, out hardData.honor);
			
			strID = element.GetAttribute("hard_times_index");
			int.TryParse(strID, out hardData.mHardTimesIndex);
			
			strID = element.GetAttribute("hard_times_value");
			byte.TryParse(strID, out hardData.mHardTimesValue);
			strID = element.GetAttribute("pass_type");
			byte.TryParse(strID, out hardData.pass_type);
			strID = element.GetAttribute("boss");
			uint.TryParse(strID, out hardData.boss);
			// Only the exact value 1 enables the time limit; 0, 2 or unparsable text leave it
			// false.
			Int32 isTimeLimit = 0;
			strID = element.GetAttribute("is_time_limit");
			int.TryParse(strID, out isTimeLimit);
			hardData.is_time_limit = isTimeLimit == 1;
			strID = element.GetAttribute("use_time");
			int.TryParse(strID, out hardData.use_time);

			foreach(XmlNode levelNode in node.ChildNodes)
			{
				if(levelNode.Name == "level")
				{
					Instance.Hard.Level levelData = ParseLevel(levelNode);
					if(levelData != null)
						hardData.mLevels.Add(levelData.mID, levelData);
				}

				// A later hook element replaces an earlier one. A hook for which ParseHook returns
				// null leaves mHook as it was.
				if(levelNode.Name == "hook")
				{
					Instance.Hard.Hook hookData = ParseHook(levelNode);
					if(hookData != null)
					    hardData.mHook = hookData;
				}
				
				if(levelNode.Name == "items")
				{
					// itemTypeIds stays null when the hard has no items element, and a second
					// items element replaces the first list.
					hardData.itemTypeIds = new List<uint>();
					foreach(XmlNode child in levelNode.ChildNodes)
					{
						XmlElement ele = child as XmlElement;
						uint item_idx;
						// An unparsable type_idx still adds an entry, with the value 0.
						uint.TryParse(ele.GetAttribute("type_idx"), out item_idx);
						hardData.itemTypeIds.Add(item_idx);
					}
				}
			}

			return hardData;
		}

		/// <summary>
		/// vp comes from the hook_vp attribute through ParseI_s. Each element under "monsters" then
		/// becomes a MonsterInfo holding a type ID and a count.
		/// </summary>
		private Instance.Hard.Hook ParseHook(XmlNode node)
		{
			Instance.Hard.Hook hookData = new Instance.Hard.Hook();
			hookData.vp = ParseI_s((node as XmlElement).GetAttribute("hook_vp"));

			// node is reused to point at the monsters element; without that element the whole hook
			// is discarded.
			node = node.SelectSingleNode("monsters");
			if(node == null)
				return null;

			foreach(XmlNode child in node.ChildNodes)
			{
				XmlElement monEle = child as XmlElement;
				if(monEle == null)
					continue;

				Instance.Hard.Hook.MonsterInfo monsterInfo = new Instance.Hard.Hook.MonsterInfo();
				string monID = monEle.GetAttribute("ID");
				monsterInfo.typeId = ParseUI(monID);
				monID = monEle.GetAttribute("count");
				monsterInfo.count = ParseI(monID);

				hookData.mMonsters.Add(monsterInfo);
			}

			return hookData;
		}

		/// <summary>
		/// The level ID is required. The team reward trio is read only when team_exp is present,
		/// and then honor_point and silver must also parse or int.Parse throws. Every child node
		/// goes to ParseSection, whatever its name.
		/// </summary>
		private Instance.Hard.Level ParseLevel(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if(element == null)
				return null;

			Instance.Hard.Level levelData = new Instance.Hard.Level();
			levelData.mSections = new Dictionary<int, Instance.Hard.Level.Section>();

			string strID = element.GetAttribute("ID");
			levelData.mID = int.Parse(strID);

            if(element.HasAttribute("team_exp"))
            {
                strID = element.GetAttribute("team_exp");
                levelData.team_exp = int.Parse(strID);

                strID = element.GetAttribute("honor_point");
                levelData.team_honor = int.Parse(strID);

                strID = element.GetAttribute("silver");
                levelData.team_silver = int.Parse(strID);
            }

            foreach (XmlNode child in node.ChildNodes)
			{
				// Non-element children come back null and are skipped; section IDs must be unique
				// within a level or Add throws.
				Instance.Hard.Level.Section sectionData = ParseSection(child);
				if(sectionData != null)
					levelData.mSections.Add(sectionData.mID, sectionData);
			}

			return levelData;
		}

		/// <summary>
		/// Requires the ID, monster_count, monster_max_create and both range_*_x attributes, plus
		/// "positions" and "camps" children. "crosses" is optional, and without it mCrosses stays
		/// empty.
		/// </summary>
		private Instance.Hard.Level.Section ParseSection(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if(element == null)
				return null;

			Instance.Hard.Level.Section sectionData = new Instance.Hard.Level.Section();
			sectionData.mPosSet = new List<Vector2>();
			sectionData.mCamps = new Dictionary<int, Instance.Hard.Level.Section.Camp>();
			sectionData.mCrosses = new List<Instance.Hard.Level.Section.Cross>();

			string strID = element.GetAttribute("ID");
			sectionData.mID = int.Parse(strID);

			strID = element.GetAttribute("monster_count");
			sectionData.mMonsterCount = int.Parse(strID);

			strID = element.GetAttribute("monster_max_create");
			sectionData.mMonsterMaxCreate = int.Parse(strID);

			strID = element.GetAttribute("range_max_x");
			// Ranges are scaled like coordinates: a raw 300 becomes 3.0.
			sectionData.mRangeMin = float.Parse(strID, CultureInfo.InvariantCulture) * mUnitScale;

			strID = element.GetAttribute("range_min_x");
			sectionData.mRangeMax = float.Parse(strID, CultureInfo.InvariantCulture) * mUnitScale;

			XmlNode posSetNode = node.SelectSingleNode("positions");
			foreach(XmlNode posNode in posSetNode.ChildNodes)
			{
				element = posNode as XmlElement;

				// Example: x="150" y="-200" gives the point (1.5, -2.0).
				float posX = float.Parse(element.GetAttribute("x"), CultureInfo.InvariantCulture) * mUnitScale;
				float posY = float.Parse(element.GetAttribute("y"), CultureInfo.InvariantCulture) * mUnitScale;

				Vector2 pos = new Vector2((float)(posX), (float)(posY));
				sectionData.mPosSet.Add(pos);
			}

			XmlNode campsNode = node.SelectSingleNode("camps");
			// Camps are keyed by their ID; ParseCamp returns null for non-element children, and
			// those are skipped.
			foreach(XmlNode campNode in campsNode.ChildNodes)
			{
				Instance.Hard.Level.Section.Camp camp = ParseCamp(campNode);
				if(camp != null)
					sectionData.mCamps.Add(camp.mID, camp);
			}

			XmlNode crossesNode = node.SelectSingleNode("crosses");
            if (crossesNode != null)
            {
                foreach (XmlNode crossNode in crossesNode.ChildNodes)
                {
                    Instance.Hard.Level.Section.Cross cross = ParseCross(crossNode);
                    if (cross != null)
                        sectionData.mCrosses.Add(cross);
                }
            }

			return sectionData;
		}

		/// <summary>
		/// Requires the init_monsters, add_monster and add_monster_borns children. The add-monster
		/// types and their birth positions are kept in separate lists, and nothing here ties their
		/// lengths together.
		/// </summary>
		private Instance.Hard.Level.Section.Camp ParseCamp(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if(element == null)
				return null;

			Instance.Hard.Level.Section.Camp camp = new Instance.Hard.Level.Section.Camp();
			camp.mInitMonsters = new List<Instance.Hard.Level.Section.Camp.InitMonster>();
			camp.mAddMonsterTypeIDs = new List<uint>();
			camp.mAddMonstersPos = new List<Vector2>();

			string strID = element.GetAttribute("ID");
			camp.mID = int.Parse(strID);

			XmlNode initMonsters = node.SelectSingleNode("init_monsters");
			foreach(XmlNode monsterNode in initMonsters.ChildNodes)
			{
				element = monsterNode as XmlElement;
				if(element == null)
					continue;

				Instance.Hard.Level.Section.Camp.InitMonster mon = new Instance.Hard.Level.Section.Camp.InitMonster();
				// The monster type ID is required; uint.Parse throws on a missing or negative
				// value.
				mon.mTypeID = uint.Parse(element.GetAttribute("ID"));

				float posX = float.Parse(element.GetAttribute("x"), CultureInfo.InvariantCulture) * mUnitScale;
				float posY = float.Parse(element.GetAttribute("y"), CultureInfo.InvariantCulture) * mUnitScale;

				Vector2 pos = new Vector2((float)(posX), (float)(posY));
				mon.mBornPos = pos;

				camp.mInitMonsters.Add(mon);
			}
			
			XmlNode addMonstersNode = node.SelectSingleNode("add_monster");
			foreach(XmlNode addMonNode in addMonstersNode.ChildNodes)
			{
				element = addMonNode as XmlElement;
				if(element == null)
					continue;

				uint monTypeID = uint.Parse(element.GetAttribute("ID"));
				camp.mAddMonsterTypeIDs.Add(monTypeID);
			}

			XmlNode addMonstersPosNode = node.SelectSingleNode("add_monster_borns");
			foreach(XmlNode addMonstersPos in addMonstersPosNode.ChildNodes)
			{
				element = addMonstersPos as XmlElement;
				if(element == null)
					continue;

				float posX = float.Parse(element.GetAttribute("x"), CultureInfo.InvariantCulture) * mUnitScale;
				float posY = float.Parse(element.GetAttribute("y"), CultureInfo.InvariantCulture) * mUnitScale;

				camp.mAddMonstersPos.Add(new Vector2((float)(posX), (float)(posY)));
			}

			return camp;
		}

		/// <summary>
		/// Every field uses TryParse, so a malformed cross still yields an entry, with zeros in the
		/// failed fields. An ID above 255 fails the byte parse and becomes 0.
		/// </summary>
		private Instance.Hard.Level.Section.Cross ParseCross(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if(element == null)
				return null;

			Instance.Hard.Level.Section.Cross cross = new Instance.Hard.Level.Section.Cross();

			byte.TryParse(element.GetAttribute("ID"), out cross.ID);
			uint.TryParse(element.GetAttribute("aura_id"), out cross.aura_id);
			float x;
			float.TryParse(element.GetAttribute("x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
			float y;
			float.TryParse(element.GetAttribute("y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
			// Scaling happens after parsing: a raw x of "1,000" becomes 10.0.
			cross.pos = new Vector2(x * mUnitScale, y * mUnitScale);

			return cross;
		}

		/// <summary>
		/// Fields shared by regular and arena instances, read from the same attribute names.
		/// mActiveCollision is set only by ParseInstance.
		/// </summary>
		public class BaseInstance
		{
			public uint mID;
			public int mType;
			public string mName;
			public Rect mRange;
			public string mSceneName;
			public int mLevel;
            public string desc;
            public string mActiveCollision;
		}
		
		/// <summary>
		/// mPos and mDir are parallel lists, and both stay null when the XML has no positions.
		/// </summary>
		public class ArenaInstance : BaseInstance
		{
			public List<Vector2> mPos;
			public List<byte> mDir;
		}

		public class Instance : BaseInstance
		{
			// Instance kinds that PlayingInstanceState compares with the current instance type; numbered after InstanceRuleType.IRT_PREY so none is taken for another rule.
			public enum Type
			{
				IT_ArenaProtect = 12,
				IT_ArenaTransfer = 13,
				IT_Tunnel = 14,
			}

			/// <summary>
			/// One entry per hard element, in document order; GeSectionMonsterTypeIDs reads only
			/// index 0.
			/// </summary>
			public List<Instance.Hard> mHards;

			public class Hard
			{
				public int mID;
				public string mName;

				public int mHardTimesIndex;
				public byte mHardTimesValue;
				public byte pass_type;
				public uint boss;
				public bool is_time_limit;
				public int use_time;
				public int player_exp;
				public int silver;
				public int honor;

				public int	mAllLottryNeedGold;		//需要此副本纯金币掉落所需要的金币
				/// <summary>
				/// Keyed by level ID, so callers look levels up by ID rather than by the order of
				/// the level elements.
				/// </summary>
				public Dictionary<int, Level> mLevels;
				public Hook mHook;

				public List<uint> itemTypeIds;
				
				public class Level
				{
					public int	mID;
					public int team_exp;
					public int team_honor;
					public int team_silver;

					public Dictionary<int, Section> mSections;

					/// <summary>
					/// Counts the parsed sections; this equals the highest section ID only when the
					/// IDs run contiguously from 1.
					/// </summary>
					public int GetSectionCount()
					{
						return mSections.Count;
					}

					/// <summary>
					/// Returns null for an unknown section ID instead of throwing.
					/// </summary>
					public Section GetSection(int sectionID)
					{
						Section ret = null;
						mSections.TryGetValue(sectionID, out ret);
						return ret;
					}

					public class Section
					{
						public int mID;
						public int mMonsterCount;
						public int mMonsterMaxCreate;
						/// <summary>
						/// Both range values are already multiplied by mUnitScale when parsed.
						/// </summary>
						public float mRangeMin;
						public float mRangeMax;

						/// <summary>
						/// Points from the section's positions element, already in scaled units.
						/// </summary>
						public List<Vector2> mPosSet;

						public Dictionary<int, Camp> mCamps;
						public List<Cross> mCrosses;

						public class Camp
						{
							// Camp IDs of a section: the monsters stand in camp 1.
							public enum CampType
							{
								Monster = 1,
							}

							public int mID;

							public List<InitMonster> mInitMonsters;
							public List<uint> mAddMonsterTypeIDs;
							public List<Vector2> mAddMonstersPos;

							public class InitMonster
							{
								public uint		mTypeID;
								public Vector2	mBornPos;
							}
						}

						/// <summary>
						/// Filled by ParseCross; pos is in scaled world units.
						/// </summary>
						public class Cross
						{
							public byte	 ID;
							public uint	 aura_id;
							public Vector2 pos;
						}
					}
				}

				public class Hook
				{
					public int vp;
					public List<MonsterInfo> mMonsters;

					public class MonsterInfo
					{
						public uint typeId;
						public int count;
					}

					/// <summary>
					/// The list is created in the constructor, so a Hook built by ParseHook has a
					/// non-null monster list before any monster is added.
					/// </summary>
					public Hook()
					{
						mMonsters = new List<MonsterInfo>();
					}
				}
			}
		}
    }

	[Serializable]
	public class LevelNoticeInfo
	{
		public uint id;
		public byte type;
		public byte hide;
		public byte show_main_menu;

		/// <summary>
		/// Held as 16 bits, so the required level ranges from 0 to 65535.
		/// </summary>
		public UInt16 need_level;
		public byte need_vocation;
		public uint param;

		public string transform_name;
		public string notice;
	}
}
