/*
 * Reads skill-window layout from XML: per-actor-type lists of active and passive skill entries,
 * plus flat lists for pet skills, PetInhesionInfos and guild skills. ParseData dispatches each
 * root child by element name to InitActorSkillInfos or InitSkillInfoList, which build Data entries
 * through the inherited XML loader. The collections are created once in the constructor and
 * appended to during parsing, and only DoUnload empties them. The binary save and load overrides
 * do nothing, and the latest constructed instance is reachable through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Runtime.CompilerServices;

namespace ly
{   
	public class DBSkillWindow : DBTextResource
	{
        [Serializable]
        public class Data:DBTextResource.InitDataFromXml
        {
            public uint IDPre;
            public string Image;
            public uint FirstID;

            [MethodImpl( MethodImplOptions.NoInlining )]
            public Data()            {
            }

           
        }

        [Serializable]
        public class ActorSkillInfos
        {
            public List<Data> mkInitiative;
            public List<Data> mkPassivity;

            [MethodImpl( MethodImplOptions.NoInlining )]
            public int GetIndexInInitiativeByIDPre(uint uiIDPre)
            {
                for( int i =0;i<mkInitiative.Count;i++)
                {
                    if (mkInitiative[i].IDPre == uiIDPre)
                        return i;
                }
                return -1;
            }

           

            [MethodImpl( MethodImplOptions.NoInlining )]
            public ActorSkillInfos()            {
                this.mkInitiative = new List<Data>();
                this.mkPassivity = new List<Data>();                
            }
        }
		
		public List<Data>	mkGuildSkillInfos;
        public List<Data> mkPetSkillInfos;
        public List<Data> mkPetInhesionInfos;
        /// <summary>
        /// Keyed by each ActorSkillInfos element's Type attribute, parsed as a byte and widened to
        /// uint.
        /// </summary>
        private Dictionary<uint, ActorSkillInfos> mkAllActorSkillInfo;

        private static DBSkillWindow SInstance;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void	SaveToBinaryFile()
        {
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void ParseBinaryFile(string binaryFileName)
        {   
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        { 
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static DBSkillWindow GetInstance()
        {
            return SInstance;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public DBSkillWindow(string strName, string strPath)
            : base(strName,strPath)
		{
            this.mkGuildSkillInfos = new List<Data>();
            this.mkPetSkillInfos = new List<Data>();
            this.mkPetInhesionInfos = new List<Data>();
            this.mkAllActorSkillInfo = new Dictionary<uint, ActorSkillInfos>();
            SInstance = this;
		}

        [MethodImpl( MethodImplOptions.NoInlining )]
        public ActorSkillInfos GetActorSkillInfos(uint uiType)
        {
            ActorSkillInfos kData;
            if( this.mkAllActorSkillInfo.TryGetValue( uiType, out kData ) )
            {
                return kData;
            }
            return null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void ParseData(string strData)
        {
            System.Xml.XmlDocument kDocument = new XmlDocument();
            kDocument.XmlResolver = null;
            kDocument.LoadXml(strData);
            System.Xml.XmlElement kElement = kDocument.DocumentElement;
            if (null != kElement)
            {
                System.Xml.XmlNodeList kNodes = kElement.ChildNodes;
                foreach (System.Xml.XmlNode kNode in kNodes)
                {
                    if (kNode.Name == "ActorSkillInfos")
                    {
                        InitActorSkillInfos(kNode);
                    }
                    else if (kNode.Name == "PetSkillInfos")
                    {
                        InitSkillInfoList(kNode, this.mkPetSkillInfos);
                    }
                    else if (kNode.Name == "PetInhesionInfos")
                    {
                        InitSkillInfoList(kNode, this.mkPetInhesionInfos);
                    }
                    else if (kNode.Name == "GuildSkillInfos")
                    {
                        InitSkillInfoList( kNode, this.mkGuildSkillInfos );
                    }
                    else
                    {
                        Game.GetInstance().LogError(string.Format("[{0}]非法节点", kNode.Name));
                    }
                }
                kDocument = null;
            }
            else
            {
                Game.GetInstance().LogError(string.Format("[{0}]加载失败！", this.mStrPath));
            }
        }
      
        [MethodImpl( MethodImplOptions.NoInlining )]
        private void InitActorSkillInfos(XmlNode kNode)
        {
            XmlAttribute kTypeAttribute = kNode.Attributes["Type"];
            if (null != kTypeAttribute)
            {
                ActorSkillInfos kTypeData = new ActorSkillInfos();
                byte btType = ParseBT(kTypeAttribute.Value);
                // The entry is registered before its children are read, so it stays in the map
                // even if no valid child follows.
                this.mkAllActorSkillInfo.Add((uint)btType, kTypeData);

                foreach (System.Xml.XmlNode kTypeNode in kNode.ChildNodes)
                {
                    if (kTypeNode.Name.ToLower() == "initiative")
                    {
                        InitSkillInfoList(kTypeNode, kTypeData.mkInitiative);
                    }
                    else if (kTypeNode.Name.ToLower() == "passivity")
                    {
                        InitSkillInfoList(kTypeNode, kTypeData.mkPassivity);
                    }
                    else
                    {
                        Game.GetInstance().LogError(string.Format("此节点名字必须为Initiative或Passivity,当前名[{0}]", kTypeNode.Name));
                    }
                }

            }
            else
            {
                Game.GetInstance().LogError("节点未包含\"Type\"属性:" + kNode.OuterXml);
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private void InitSkillInfoList(XmlNode kNode, List<Data> kList)
        { 
            foreach( System.Xml.XmlNode kShortcutNode in kNode.ChildNodes )
            {
                if( kShortcutNode.Name == "Data" )
                {
                    Data kShorcutData = new Data();
                    kShorcutData.LoadFromXMLNode( kShortcutNode );
                    kList.Add( kShorcutData );
                }
                else
                {
                    Game.GetInstance().LogError( string.Format( "此节点名字必须为Data,当前名字[{0}]",kShortcutNode.Name ) );
                }
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void DoUnload()
        {
            this.mkAllActorSkillInfo.Clear();
            this.mkPetSkillInfos.Clear();
            this.mkPetInhesionInfos.Clear();
            this.mkGuildSkillInfos.Clear();
        }
	}
}
