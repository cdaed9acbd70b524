using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Quabeto;

namespace ly
{
	/// <summary>
	/// A table read from a text resource: mStrPath (e.g. "/DB/Actor.csv") names it under the
	/// Resources data, or under the bundle "resources" + mstrBundlePath when the game uses
	/// packages. Load hands the text to ParseData, or, when the config asks for binary tables and
	/// SaveToBinaryFile has written mDBBinaryFileName (in Resources/DB/dbf under the data path, the
	/// folder that the console's savebin makes; "/DB/Actor.csv" giving "DB_Actor.dbbin"), that file
	/// to ParseBinaryMemoryStream.
	/// </summary>
	public abstract class DBTextResource : DBManager.DBBase
	{
		public string mStrName;
		public string mStrPath;
		public string mstrBundlePath;
		public string mDBBinaryFileName;

		/// <summary>
		/// A table that is filled by its own code rather than loaded (DBMiniBundleTemplate).
		/// </summary>
		protected DBTextResource() : this(string.Empty, string.Empty)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DBTextResource(string strName, string strPath)
		{
			mStrName = strName;
			mStrPath = strPath;
			mstrBundlePath = strPath;
			mDBBinaryFileName = Application.dataPath + "/Resources/DB/dbf/" + AssetManager.GetPathWithNoExtend(strPath ?? string.Empty).Trim('/').Replace('/', '_') + ".dbbin";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Load()
		{
			Game game = Game.GetInstance();
			if (game != null && game.DBLoadFromBin && File.Exists(mDBBinaryFileName))
			{
				ParseBinaryMemoryStream(new MemoryStream(File.ReadAllBytes(mDBBinaryFileName)));
				IsLoaded = true;
				return;
			}

			string strKey = "resources" + mstrBundlePath;
			TextAsset kText;
			if (game != null && game.IsUsePackage())
			{
				kText = AssetManager.GetInstance().AssetLoader.GetCacheObject(TnPathTools.GetRealPath(strKey)) as TextAsset;
			}
			else
			{
				kText = Resources.Load(TnPathTools.GetResLoadStandPath(strKey)) as TextAsset;
			}
			if (kText == null)
			{
				Debug.LogError("DBTextResource load failed: " + mStrPath);
				return;
			}
			ParseData(kText.text);
			IsLoaded = true;
		}

		protected virtual void ParseData(string strData)
		{
		}

		public virtual void SaveToBinaryFile()
		{
		}

		public virtual void ParseBinaryFile(string binaryFileName)
		{
		}

		public virtual void ParseBinaryMemoryStream(MemoryStream memStream)
		{
		}

		// Number helpers: the plain form gives 0 and the _s form its default when the text is
		// not a number.
		public static uint ParseUI(string str) { return ParseUI_s(str, 0); }
		public static int ParseI(string str) { return ParseI_s(str, 0); }
		public static float ParseF(string str) { return ParseF_s(str, 0f); }
		public static byte ParseBT(string str) { return ParseBT_s(str, 0); }
		public static ushort ParseUS(string str) { return ParseUS_s(str, 0); }

		public static uint ParseUI_s(string str, uint uiDefault = 0)
		{
			uint v;
			return uint.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : uiDefault;
		}

		public static int ParseI_s(string str, int iDefault = 0)
		{
			int v;
			return int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : iDefault;
		}

		public static float ParseF_s(string str, float fDefault = 0f)
		{
			float v;
			return float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fDefault;
		}

		public static byte ParseBT_s(string str, byte btDefault = 0)
		{
			byte v;
			return byte.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : btDefault;
		}

		public static ushort ParseUS_s(string str, ushort usDefault = 0)
		{
			ushort v;
			return ushort.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : usDefault;
		}

		public static short ParseS_s(string str, short sDefault = 0)
		{
			short v;
			return short.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : sDefault;
		}

		/// <summary>
		/// Data filled from an XML node: each public field takes the node's attribute of the same
		/// name, through its Data2StringParseAttribute or else by the field's type; the attributes
		/// left over go to LoadCustomData.
		/// </summary>
		public class InitDataFromXml
		{
			public delegate bool LoadCustomFunction(XmlNode kXmlNode, Dictionary<string, XmlAttribute> kLastIniAttributes);

			public virtual void LoadFromXMLNode(XmlNode kXmlNode)
			{
				SLoadFromXMLNode(this, kXmlNode, LoadCustomData);
			}

			protected virtual bool LoadCustomData(XmlNode kXmlNode, Dictionary<string, XmlAttribute> kLastIniAttributes)
			{
				return true;
			}

			public static void SLoadFromXMLNode(object kTarget, XmlNode kXmlNode, LoadCustomFunction kCustom)
			{
				if (kXmlNode.Attributes == null)
				{
					return;
				}
				Dictionary<string, XmlAttribute> kAttributes = new Dictionary<string, XmlAttribute>();
				foreach (XmlAttribute attr in kXmlNode.Attributes)
				{
					kAttributes[attr.Name] = attr;
				}
				foreach (FieldInfo kInfo in kTarget.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					XmlAttribute attr = PopAttributeFromMap(kInfo.Name, kAttributes);
					if (attr == null)
					{
						continue;
					}
					Data2StringParseAttribute kParser = (Data2StringParseAttribute)System.Attribute.GetCustomAttribute(kInfo, typeof(Data2StringParseAttribute));
					if (kParser != null)
					{
						kParser.Parse(kTarget, kInfo, attr.Value);
					}
					else
					{
						object value = ParseValue(kInfo.FieldType, attr.Value);
						if (value != null)
						{
							kInfo.SetValue(kTarget, value);
						}
					}
				}
				if (kCustom != null)
				{
					kCustom(kXmlNode, kAttributes);
				}
			}

			public static XmlAttribute PopAttributeFromMap(string strName, Dictionary<string, XmlAttribute> kAttributes)
			{
				XmlAttribute attr;
				if (kAttributes.TryGetValue(strName, out attr))
				{
					kAttributes.Remove(strName);
					return attr;
				}
				return null;
			}

			/// <summary>
			/// An element named after the object's type, with an attribute for each public field of
			/// a plain type (number, text, flag or enum).
			/// </summary>
			public static XmlElement SCreateXMLNodeFromObject(XmlDocument kDoc, object kObject)
			{
				XmlElement kElement = kDoc.CreateElement(kObject.GetType().Name);
				foreach (FieldInfo kInfo in kObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					Type t = kInfo.FieldType;
					object value = kInfo.GetValue(kObject);
					if (value != null && (t.IsPrimitive || t.IsEnum || t == typeof(string)))
					{
						kElement.SetAttribute(kInfo.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
					}
				}
				return kElement;
			}

			/// <summary>
			/// The value of the text as the given type, or null when it is not one.
			/// </summary>
			static object ParseValue(Type t, string strValue)
			{
				try
				{
					if (t == typeof(string))
					{
						return strValue;
					}
					if (t.IsEnum)
					{
						return Enum.Parse(t, strValue.Trim(), true);
					}
					if (t == typeof(bool))
					{
						string s = strValue.Trim();
						return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
					}
					if (t.IsPrimitive)
					{
						return Convert.ChangeType(strValue.Trim(), t, CultureInfo.InvariantCulture);
					}
				}
				catch (Exception)
				{
				}
				return null;
			}
		}
	}
}
