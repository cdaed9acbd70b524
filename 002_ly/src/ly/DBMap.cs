/*
 * Loads map configuration from an XML root element whose citys, maps and topmaps children fill
 * three groups of tables: cities with their NPCs and portals, transport maps with instance holes,
 * and top maps with their child maps. ParseCity and ParseMap build one object per element, and
 * ParseData stores them; ParseCity also fills the NPC-to-city index as it goes. GetPathByNpc
 * combines that index with the per-city portal lists in a depth-first search through GetCityPath,
 * which shares mCircleCount and mVisitedCities with its caller, so both are reset before every
 * search. City positions are scaled by mUnitScale while parsing, and the binary save and load do
 * nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;
using System.Xml;

namespace ly
{
    public class DBMap : DBTextResource
    {
        /// <summary>
        /// One NPC from an npcs element. pos_x and pos_y are already scaled, and dialog_audio holds
        /// zero to two non-empty clip names.
        /// </summary>
        [Serializable]
        public class NpcData
        {
            public uint obj_idx;
            public byte type;
            public uint type_idx;
            public string name;
            public float pos_x;
            public float pos_y;
            public string img;
            public string chat;
            public string[] dialog_audio;
        }

        /// <summary>
        /// One portal from a holes element. city_type_idx is the city it leads to and serves as the
        /// graph edge in GetCityPath. is_go_instance is true only when the attribute is exactly 1.
        /// GetPathByNpc also reuses this class with only x and y set, to carry an NPC's position.
        /// </summary>
        [Serializable]
        public class PortalData
        {
            public uint ID;
            public bool is_go_instance;
            public uint city_type_idx;
            public uint goto_hole;
            public float x;
            public float y;
            public float near_x;
            public float near_y;
            public int level_limit;
        }

        /// <summary>
        /// One step of a route: the city the step happens in, and the portal to take there (or the
        /// NPC position on the final step).
        /// </summary>
        [Serializable]
        public class PathData
        {
            public uint cityId;
            public PortalData portal;

            public PathData(uint id, PortalData p)
            {
                cityId = id;
                portal = p;
            }
        }

        /// <summary>
        /// mNpcs and mPortals are created in the constructor, so they are never null. ParseData
        /// puts the same mPortals list object into mCityPortals, so the two share their contents.
        /// </summary>
        [Serializable]
        public class City
        {
            public uint mID;
            public string name;
            public string scene;
            public List<NpcData> mNpcs;
            public List<PortalData> mPortals;

            /// <summary>
            /// Linear scan that returns the first NPC with a matching obj_idx, or null.
            /// </summary>
            public NpcData GetNpcData(uint npc_id)
            {
                foreach (NpcData data in mNpcs)
                {
                    if (data.obj_idx == npc_id)
                    {
                        return data;
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns the first portal in list order that leads to an instance, or null.
            /// </summary>
            public PortalData GetInstancePortal()
            {
                foreach (PortalData data in mPortals)
                {
                    if (data.is_go_instance)
                        return data;
                }
                return null;
            }

            /// <summary>
            /// Returns the first portal in list order whose is_go_instance is false, or null.
            /// </summary>
            public PortalData GetFirstMapPortal()
            {
                foreach (PortalData data in mPortals)
                {
                    if (data.is_go_instance == false)
                        return data;
                }
                return null;
            }

            /// <summary>
            /// Tests the same condition as GetFirstMapPortal, so it returns the same portal.
            /// </summary>
            public PortalData GetCityPortal()
            {
                foreach (PortalData data in mPortals)
                {
                    if (data.is_go_instance == false)
                        return data;
                }
                return null;
            }

            public City(){
                mNpcs = new List<NpcData>();
                mPortals = new List<PortalData>();
            }
        }

        /// <summary>
        /// One transport point in a transport map. Unlike city coordinates, uiPos is stored
        /// unscaled, and is_heap is true only when the attribute is 1.
        /// </summary>
        [Serializable]
        public class InstHole
        {
            public uint ID;
            public uint instance;
            public uint require_finish_instance;
            public bool is_heap;
            public Vector2 uiPos;

            public InstHole()
            {
                uiPos = new Vector2();
            }
        }

        [Serializable]
        public class TransInstMap
        {
            public uint ID;
            //取得所有星星时的奖励
            public uint finish_all_star;
            //传送副本点
            public List<InstHole> insts;

            public TransInstMap()
            {
                insts = new List<InstHole>();
            }
        }

        #region data
        // 单位归一化
        private float mUnitScale;
        // 城市传送点
        private Dictionary<uint, List<PortalData>> mCityPortals;
        // npc对应城市
        private Dictionary<uint, uint> mNpcOfCity;
        // 计算次数，防止无限循环
        private int mCircleCount;
        // 已访问城市，防止来回搜索
        private HashSet<uint> mVisitedCities = new HashSet<uint>();
        //城镇
        private Dictionary<uint, City> mCitys;
        //传送点
        private Dictionary<uint, TransInstMap> mTransInstMaps;

        //顶级地图
        public Dictionary<uint, List<ChildMapData>> mTopMaps;
        /// <summary>
        /// Attributes of one topmaps child: its ID, display name and level.
        /// </summary>
        [Serializable]
        public class TopmapData
        {
            public uint id;
            public string name;
            public ushort level;
        }
        [Serializable]
        public class ChildMapData
        {
            public uint id;
            public string name;
        }
        /// <summary>
        /// Keyed by top map id and filled in the same loop as mTopMaps, so the two have the same
        /// keys.
        /// </summary>
        public Dictionary<uint, TopmapData> mTopMapDatas;
        #endregion

        #region
        /// <summary>
        /// Writes no file, so this table is filled only from XML text.
        /// </summary>
        public override void SaveToBinaryFile()
        {
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
            //do nothing
            return;
        }

        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
        }
        #endregion

        // 获取到达npc的路径
        public List<PathData> GetPathByNpc(uint curCityId, uint npcId)
        {
            // The first entry added is the NPC's position in its city. If that city differs from
            // curCityId, GetCityPath appends the portals from the target back to the start, and
            // Reverse puts them in travel order. For example, with cities 1→2→3 and the NPC in
            // city 3, the list goes from [npc(3), (2,p23), (1,p12)] to [(1,p12), (2,p23), npc(3)].
            // An unknown NPC gives an empty list; a failed search adds nothing, so the list holds
            // only the NPC entry.
            List<PathData> portalList = new List<PathData>();

            uint cityId = 0;
            // mNpcOfCity is null until a citys element has been parsed.
            if (mNpcOfCity != null && mNpcOfCity.TryGetValue(npcId, out cityId))
            {
                City data = null;
                if (mCitys.TryGetValue(cityId, out data))
                {
                    NpcData npcData = data.GetNpcData(npcId);
                    if (npcData != null)
                    {
                        PortalData p = new PortalData();
                        p.x = npcData.pos_x;
                        p.y = npcData.pos_y;

                        PathData npcp = new PathData(cityId, p);
                        portalList.Add(npcp);

                        if (cityId != curCityId)
                        {
                            // The step counter and visited set are shared with GetCityPath and
                            // must be reset before every search.
                            mCircleCount = 0;
                            mVisitedCities.Clear();
                            GetCityPath(curCityId, cityId, ref portalList);
                            portalList.Reverse();
                        }
                    }
                }
            }
            
            return portalList;
        }

        // 获取城市到达城市的路径
        private bool GetCityPath(uint start, uint end, ref List<PathData> path)
        {
            // This depth-first step stops once the counter exceeds 100, which allows at most 101
            // expansions, or when start was already visited. HashSet.Add both tests for the city
            // and marks it in one call. Cities are never removed on backtracking, so each city is
            // expanded at most once per search.
            if (mCircleCount > 100 || !mVisitedCities.Add(start))
            {
                return false;
            }

            ++mCircleCount;

            List<PortalData> portalList;
            // A city with no portal list is treated as a dead end.
            if (mCityPortals.TryGetValue(start, out portalList))
            {
                PortalData cityPortal = null;
                // A direct portal to end is preferred before trying any detour.
                foreach (PortalData portal in portalList)
                {
                    if (portal.city_type_idx == end)
                    {
                        cityPortal = portal;
                        break;
                    }
                }

                if (cityPortal != null)
                {
                    PathData newPortal = new PathData(start, cityPortal);
                    path.Add(newPortal);
                    return true;
                }

                // Neighbours are tried in list order and the first route found wins, so the result
                // is not necessarily the fewest hops.
                foreach (PortalData portal in portalList)
                {
                    if (GetCityPath(portal.city_type_idx, end, ref path))
                    {
                        // The step is added after the recursive call returns, which is why the
                        // path builds up from the end city backward.
                        PathData newPortal = new PathData(start, portal);
                        path.Add(newPortal);
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for an unknown map id.
        /// </summary>
        public City GetCity(uint mapId)
        {
            City instMap = null;
            mCitys.TryGetValue(mapId, out instMap);
            return instMap;
        }
        /// <summary>
        /// Scans every transport map and hole and reports the first hole whose instance equals
        /// inst_id. On a miss, both out values are uint.MaxValue and the method returns false.
        /// </summary>
        public bool GetInstHole(uint inst_id, out uint map_id, out uint hole_id)
        {
            map_id = uint.MaxValue;
            hole_id = uint.MaxValue;
            foreach(TransInstMap map in mTransInstMaps.Values)
            {
                foreach(InstHole hole in map.insts)
                {
                    if(inst_id == hole.instance)
                    {
                        map_id = map.ID;
                        hole_id = hole.ID;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when no transport map has this id.
        /// </summary>
        public TransInstMap GetTransInstMap(uint mapId)
        {
            TransInstMap transInstMap = null;
            mTransInstMaps.TryGetValue(mapId, out transInstMap);
            return transInstMap;
        }

        /// <summary>
        /// Linear search over all top maps for one that lists mapId as a child. It returns
        /// uint.MaxValue when none does; if several do, the first in enumeration order wins.
        /// </summary>
        public uint GetTopMapId(uint mapId)
        {
            List<ChildMapData> childMaps;
            foreach(uint topMapID in mTopMaps.Keys)
            {
                childMaps = mTopMaps[topMapID];
                foreach(ChildMapData childMap in childMaps)
                {
                    if(childMap.id == mapId)
                    {
                        return topMapID;
                    }
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Builds a new list of child ids. It returns null rather than an empty list when the top
        /// map is unknown.
        /// </summary>
        public List<uint> GetChildMapIds(uint topMapId)
        {
            List<ChildMapData> childMaps = null;
            mTopMaps.TryGetValue(topMapId, out childMaps);
            if (childMaps != null)
            {
                List<uint> childIds = new List<uint>();
                for (int i = 0; i < childMaps.Count; ++i)
                {
                    childIds.Add(childMaps[i].id);
                }
                return childIds;
            }
            return null;
        }

        /// <summary>
        /// Returns the stored list itself, or null for an unknown top map.
        /// </summary>
        public List<ChildMapData> GetChildMaps(uint topMapId)
        {
            List<ChildMapData> childMaps = null;
            mTopMaps.TryGetValue(topMapId, out childMaps);
            return childMaps;
        }

        /// <summary>
        /// Exposes the live dictionary rather than a copy.
        /// </summary>
        public Dictionary<uint, List<ChildMapData>> TopMaps
        {
            get { return mTopMaps; }
        }

        /// <summary>
        /// Returns an empty string when the top map is unknown.
        /// </summary>
        public string GetTopmapName(uint topmapId)
        {
            string mapName = "";
            TopmapData mapData = null;
            mTopMapDatas.TryGetValue(topmapId, out mapData);
            if (mapData != null)
            {
                mapName = mapData.name;
            }
            return mapName;
        }
        /// <summary>
        /// Returns 0 when the top map is unknown.
        /// </summary>
        public int GetTopmapLevel(uint topmapId)
        {
            int mapLevel = 0;
            TopmapData mapData = null;
            mTopMapDatas.TryGetValue(topmapId, out mapData);
            if (mapData != null)
            {
                mapLevel = mapData.level;
            }
            return mapLevel;
        }

        public DBMap(string strName, string strPath)
            : base(strName, strPath)
        {
            // Parsed city coordinates are multiplied by this value, so a pos_x of 1250 becomes
            // 12.5. mCityPortals and mNpcOfCity are not created here; ParseData creates them only
            // when it meets a citys element.
            mUnitScale = 0.01f;
            mTransInstMaps = new Dictionary<uint, TransInstMap>();
            mTopMaps = new Dictionary<uint, List<ChildMapData>>();
            mTopMapDatas = new Dictionary<uint, TopmapData>();
            mCitys = new Dictionary<uint, City>();
        }

        /// <summary>
        /// The visited set is not cleared here, because GetPathByNpc clears it before each search
        /// anyway.
        /// </summary>
        public override void DoUnload()
        {
            mCitys.Clear();
            mCityPortals.Clear();
            mNpcOfCity.Clear();
            mCircleCount = 0;
            mTransInstMaps.Clear();
            mTopMaps.Clear();
            mTopMapDatas.Clear();
        }

        // 解析数据
        protected override void ParseData(string strData)
        {
            // With a null XmlResolver, external DTDs and entities are not fetched while loading.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(strData);
            XmlNode root = doc.SelectSingleNode("root");
            // Section names are compared after ToLower, so their case does not matter. Any other
            // child names are ignored.
            foreach(XmlNode node in root.ChildNodes)
            {
                if(node.Name.ToLower() == "citys")
                {
                    // Only the portal and NPC indexes are recreated. mCitys keeps its entries and
                    // uses Add, so a city ID seen twice throws ArgumentException.
                    mCityPortals = new Dictionary<uint, List<PortalData>>();
                    mNpcOfCity = new Dictionary<uint, uint>();

                    foreach(XmlNode city in node.ChildNodes)
                    {
                        City citydata = ParseCity(city);
                        if (citydata != null)
                        {
                            mCitys.Add(citydata.mID, citydata);
                            // The city's own portal list is stored, not a copy, and it forms the
                            // adjacency list GetCityPath walks.
                            mCityPortals.Add(citydata.mID, citydata.mPortals);
                        }
                    }
                }
                else if(node.Name.ToLower() == "maps")
                {
                    // The indexer is used here, so a later map with the same ID replaces the
                    // earlier one.
                    mTransInstMaps = new Dictionary<uint, TransInstMap>();
                    foreach (XmlNode instMap in node.ChildNodes)
                    {
                        TransInstMap m = ParseMap(instMap);
                        if (m != null)
                        {
                            mTransInstMaps[m.ID] = m;
                        }
                    }
                }
                else if(node.Name.ToLower() == "topmaps")
                {
                    mTopMaps = new Dictionary<uint, List<ChildMapData>>();
                    mTopMapDatas = new Dictionary<uint, TopmapData>();
                    foreach (XmlNode inode in node.ChildNodes)
                    {
                        XmlElement iele = inode as XmlElement;
                        if (iele != null)
                        {
                            // TryParse writes 0 into itopid when parsing fails, so a missing or
                            // bad ID becomes top map 0. Only an ID equal to uint.MaxValue is
                            // skipped.
                            uint itopid = uint.MaxValue;
                            uint.TryParse(iele.GetAttribute("ID"), out itopid);
                            if (itopid != uint.MaxValue)
                            {
                                TopmapData mapData = new TopmapData();
                                mapData.id = itopid;
                                mapData.name = iele.GetAttribute("name");
                                // ushort.Parse throws if level is missing or not a number in
                                // range, which aborts the whole load.
                                mapData.level = ushort.Parse(iele.GetAttribute("level"));
                                mTopMapDatas[itopid] = mapData;
                                List<ChildMapData> childmaps = new List<ChildMapData>();
                                foreach (XmlNode jnode in inode.ChildNodes)
                                {
                                    XmlElement jele = jnode as XmlElement;
                                    if (jele != null)
                                    {
                                        uint childid;
                                        // A child with a missing or invalid ID gets id 0.
                                        uint.TryParse(jele.GetAttribute("ID"), out childid);
                                        string childname = jele.GetAttribute("name");
                                        ChildMapData childMapData = new ChildMapData();
                                        childMapData.id = childid;
                                        childMapData.name = childname;
                                        childmaps.Add(childMapData);
                                    }
                                }
                                mTopMaps[itopid] = childmaps;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for non-element nodes such as comments, and the caller skips them.
        /// uint.Parse throws if the city has no valid ID.
        /// </summary>
        private City ParseCity(XmlNode node)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                return null;
            }

            City city = new City();
            string idStr = element.GetAttribute("ID");
            city.mID = uint.Parse(idStr);
            city.name = element.GetAttribute("name");
            city.scene = element.GetAttribute("scene");

            List<string> audios = new List<string>();
            foreach(XmlNode n in node.ChildNodes)
            {
                if(n.Name.ToLower() == "npcs")
                {
                    // A second npcs element replaces the NPCs read from an earlier one instead of
                    // adding to them.
                    city.mNpcs.Clear();

                    foreach(XmlNode tmp in n.ChildNodes)
                    {
                        XmlElement ele = tmp as XmlElement;
                        if(ele != null)
                        {
                            NpcData npc = new NpcData();
                            // TryParse leaves 0 in the field when an attribute is missing or
                            // invalid.
                            uint.TryParse(ele.GetAttribute("obj_idx"), out npc.obj_idx);
                            byte.TryParse(ele.GetAttribute("type"), out npc.type);
                            uint.TryParse(ele.GetAttribute("type_idx"), out npc.type_idx);
                            npc.name = ele.GetAttribute("name");
                            // InvariantCulture makes the dot the decimal separator on every
                            // locale, and AllowThousands also accepts comma group separators.
                            float.TryParse(ele.GetAttribute("pos_x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out npc.pos_x);
                            npc.pos_x *= mUnitScale;
                            float.TryParse(ele.GetAttribute("pos_y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out npc.pos_y);
                            npc.pos_y *= mUnitScale;
                            npc.img = ele.GetAttribute("img");
                            npc.chat = ele.GetAttribute("chat");

                            // The buffer is reused for every NPC. ToArray copies it, so clearing
                            // it doesn't affect arrays already stored.
                            audios.Clear();
                            // Only dialog_audio0 and dialog_audio1 are read. GetAttribute returns
                            // an empty string for a missing attribute, so the Length check skips
                            // it.
                            for (int i = 0; i < 2; ++i)
                            {
                                string audio = ele.GetAttribute("dialog_audio" + i);
                                if (audio.Length > 0)
                                {
                                    audios.Add(audio);
                                }
                            }
                            npc.dialog_audio = audios.ToArray();
                            city.mNpcs.Add(npc);

                            // If another city lists the same NPC id, the later city wins.
                            mNpcOfCity[npc.obj_idx] = city.mID;
                        }
                    }
                }
                else if(n.Name.ToLower() == "holes")
                {
                    city.mPortals.Clear();

                    foreach(XmlNode tmp in n.ChildNodes)
                    {
                        XmlElement ele = tmp as XmlElement;
                        if (ele != null)
                        {
                            PortalData ins = new PortalData();
                            uint.TryParse(ele.GetAttribute("ID"), out ins.ID);
                            int isInstance;
                            // Only the value 1 means the portal leads to an instance; anything
                            // else, or a missing attribute, gives false.
                            int.TryParse(ele.GetAttribute("is_go_instance"), out isInstance);
                            ins.is_go_instance = (isInstance == 1 ? true : false);
                            uint.TryParse(ele.GetAttribute("city_type_idx"), out ins.city_type_idx);
                            uint.TryParse(ele.GetAttribute("goto_hole"), out ins.goto_hole);
                            float.TryParse(ele.GetAttribute("x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ins.x);
                            ins.x *= mUnitScale;
                            float.TryParse(ele.GetAttribute("y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ins.y);
                            ins.y *= mUnitScale;
                            float.TryParse(ele.GetAttribute("near_x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ins.near_x);
                            ins.near_x *= mUnitScale;
                            float.TryParse(ele.GetAttribute("near_y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ins.near_y);
                            ins.near_y *= mUnitScale;
                            // A missing level limit becomes 0.
                            int.TryParse(ele.GetAttribute("level_limit"), out ins.level_limit);

                            city.mPortals.Add(ins);
                        }
                    }
                }
            }

            return city;
        }

        /// <summary>
        /// Only children named transport are read; all other children are ignored. A non-element
        /// node returns null, and ParseData skips it.
        /// </summary>
        private TransInstMap ParseMap(XmlNode node)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                return null;
            }
            TransInstMap map = new TransInstMap();
            uint.TryParse(element.GetAttribute("ID"), out map.ID);
            uint.TryParse(element.GetAttribute("finish_all_star"), out map.finish_all_star);
            // Replaces the list made in the constructor with a fresh one.
            map.insts = new List<InstHole>();
            foreach (XmlNode n in node.ChildNodes)
            {
                if(n.Name.ToLower() == "transport")
                {
                    XmlElement instEle = n as XmlElement;
                    // A transport node that is not an element discards the whole map, and
                    // ParseData skips the null result.
                    if (instEle == null)
                        return null;

                    InstHole tmp = new InstHole();

                    uint.TryParse(instEle.GetAttribute("ID"), out tmp.ID);
                    uint.TryParse(instEle.GetAttribute("instance"), out tmp.instance);
                    uint.TryParse(instEle.GetAttribute("require_finish_instance"), out tmp.require_finish_instance);
                    int isHeap;
                    int.TryParse(instEle.GetAttribute("is_heap"), out isHeap);
                    tmp.is_heap = isHeap == 1 ? true : false;
                    // These UI coordinates are stored as read, without mUnitScale.
                    float.TryParse(instEle.GetAttribute("pos_x"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp.uiPos.x);
                    float.TryParse(instEle.GetAttribute("pos_y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp.uiPos.y);

                    map.insts.Add(tmp);
                }
            }

            return map;
        }
    }
}
