/*
 * Loads tarot card rows from a CSV table into a list of TarotData, each holding a card index and a
 * map from reset count to reset pay. SaveToBinaryFile writes that list to a binary file, and
 * ParseBinaryMemoryStream rebuilds it from a stream in the same layout: an int card count, then
 * for each card a byte index, an int entry count and byte/int pairs. The constructor makes the
 * newly built object the one GetInstance returns. The attribute classes below set a field on an
 * object by reflection from a string, using a default when parsing fails.
 */
namespace ly {
	using System;
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	public class DBTarotInfo:DBTextResource{

		[Serializable]
		public class TarotData{

			public byte		card_index;

			private Dictionary<byte, int> mkResetPay;

			/// <summary>
			/// Returns -1 when no pay is stored for this reset count, so callers must test for -1
			/// rather than 0, since 0 can be a stored pay.
			/// </summary>
			public int GetResetPay(byte btCount){
				int iNum = 0;
				if (mkResetPay.TryGetValue (btCount, out iNum)) {
					return iNum;
				}
				return -1;
			}

			/// <summary>
			/// Indexer assignment means a repeated reset count replaces the earlier pay instead of
			/// throwing.
			/// </summary>
			public void AddResetPay(byte btCount, int iPay){
				mkResetPay [btCount] = iPay;
			}

			/// <summary>
			/// Writes the entry count first and then key/value pairs; ReadResetPayFromBinaryReader
			/// reads them back in exactly this order and these widths.
			/// </summary>
			public void WriteResetPayIntoBinaryWriter(ref BinaryWriter binWriter){
				int iCount = mkResetPay.Count;
				binWriter.Write (iCount);
				foreach (KeyValuePair<byte, int> kv in mkResetPay) {
					binWriter.Write (kv.Key);
					binWriter.Write (kv.Value);
				}
			}

			public void ReadResetPayFromBinaryReader(ref BinaryReader binReader){
				// Clearing first lets the same object be refilled; Add still throws if the stream
				// holds the same key twice.
				mkResetPay.Clear ();
				byte btKey = 0;
				int iCount = binReader.ReadInt32 ();
				for (int i = 0; i < iCount; i++) {
					btKey = binReader.ReadByte ();
					mkResetPay.Add(btKey,binReader.ReadInt32());
				}
			}

			public TarotData(){
				mkResetPay = new Dictionary<byte, int> ();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SaveToBinaryFile ()
		{
			FileStream fs = new FileStream (this.mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None );
			BinaryWriter bWriter = new BinaryWriter (fs, Encoding.UTF8);
			// The card count must come first because ParseBinaryMemoryStream reads it to know how
			// many records follow.
			int iCount = this.mkAllData.Count;
			bWriter.Write (iCount);
			foreach (TarotData data in mkAllData) {
				bWriter.Write (data.card_index);
				data.WriteResetPayIntoBinaryWriter (ref bWriter);
			}

			bWriter.Close ();
			fs.Close ();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ParseBinaryFile (string binaryFileName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ParseBinaryMemoryStream (MemoryStream memStream)
		{
			// Clearing or creating the list makes a repeated parse replace the cards rather than
			// add to them.
			if (this.mkAllData == null) {
				this.mkAllData = new List<TarotData> ();
			} else {
				this.mkAllData.Clear ();
			}

			BinaryReader binReader = new BinaryReader (memStream, Encoding.UTF8);
			int iCount = binReader.ReadInt32 ();
			TarotData data = null;
			for (int i = 0; i < iCount; i++) {
				data = new TarotData ();
				data.card_index = binReader.ReadByte ();
				data.ReadResetPayFromBinaryReader (ref binReader);

				this.mkAllData.Add (data);
			}
			// The caller's stream is closed here, so it cannot be reused after parsing.
			memStream.Close ();
		}

		private List<TarotData> mkAllData;

		private static DBTarotInfo mkInstance;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DBTarotInfo(string strName, string strPath):base(strName,strPath){
			mkAllData = new List<TarotData> ();
			mkInstance = this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBTarotInfo GetInstance(){
			return mkInstance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void DoUnload(){
			mkAllData.Clear ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TarotData GetTarotData(int iIndex){
			// Out-of-range indexes give null, e.g. index 5 on a list of 5 cards.
			if (iIndex >= 0 && iIndex < mkAllData.Count) {
				return this.mkAllData [iIndex];
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ParseData (string strData)
		{
			csv.Table mkTable = new csv.Table ();
			mkTable.InitFromString (strData);
			TarotData data = null;
			byte btResetCount = 0;
			int iResetPay = 0;
			for (int i = 0; i < mkTable.Count; ++i){
				data = new TarotData ();
				// The row position i is passed to ParseBT_s as the fallback value, in the same
				// place the other calls pass 0.
				data.card_index = DBTextResource.ParseBT_s(mkTable.Select(i, "card_index"), (byte)i);

				// Scans the column pairs reset_count_0 to reset_count_19. A reset count of 0 skips
				// the pair, so its pay column is never read. For example, reset_count_3 = 2 and
				// reset_pay_3 = 50 adds the entry 2 → 50, and a later column with the same count
				// overwrites it.
				for (int iTime = 0; iTime < 20; iTime++) {
					btResetCount = DBTextResource.ParseBT_s(mkTable.Select (i, "reset_count_" + iTime), 0);
					if (btResetCount != 0) {
						iResetPay = DBTextResource.ParseI_s (mkTable.Select (i, "reset_pay_" + iTime), 0);
						data.AddResetPay (btResetCount, iResetPay);
					}
				}

				// ParseData appends to the list without clearing it first.
				this.mkAllData.Add (data);
			}
		}
	}

	/// <summary>
	/// Subclasses convert the raw string to the field's type and store it on kTarget through kInfo.
	/// </summary>
	public abstract class Data2StringParseAttribute:System.Attribute{
		public abstract void Parse(object kTarget,FieldInfo kInfo,string strValue);
	}

	public class IntStringParseAttribute:Data2StringParseAttribute{

		private int miDefault;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IntStringParseAttribute(int iDefault){
			miDefault = iDefault;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Parse (object kTarget, FieldInfo kInfo, string strValue)
		{
			int iValue = 0;
			// Empty, non-numeric or out-of-range text such as "abc" makes TryParse fail, so the
			// constructor's default is stored instead.
			bool bVaild = int.TryParse (strValue,out iValue );
			kInfo.SetValue(kTarget,bVaild?iValue:miDefault);
		}
	}

	public class UintStringParseAttribute:Data2StringParseAttribute{

		private uint muiDefault;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UintStringParseAttribute(uint uiDefault){
			muiDefault = uiDefault;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Parse (object kTarget, FieldInfo kInfo, string strValue)
		{
			uint uiValue = 0;
			bool bVaild = uint.TryParse (strValue,out uiValue );
			// Negative text such as "-1" fails uint.TryParse, so the default is stored.
			kInfo.SetValue(kTarget,bVaild?uiValue:muiDefault);
		}
	}

	public class BooleanStringParseAttribute:Data2StringParseAttribute{
		private bool mbDefault;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BooleanStringParseAttribute(bool bDefault){
			mbDefault = bDefault;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Parse (object kTarget, FieldInfo kInfo, string strValue)
		{
			bool bValue = false;
			// Unlike the numeric attributes, a null string throws here because ToLower is called
			// on it before parsing.
			bool bVaild = bool.TryParse (strValue.ToLower (),out bValue );
			kInfo.SetValue(kTarget,bVaild?bValue :mbDefault);
		}
	}

	public class StringParseAttribute:Data2StringParseAttribute{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StringParseAttribute(){
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Parse (object kTarget, FieldInfo kInfo, string strValue)
		{
			// Stores the string unchanged, including null or empty values.
			kInfo.SetValue(kTarget,strValue);
		}
	}

}
