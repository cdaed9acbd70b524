using System.IO;
using System.Text;
using System.Collections.Generic;

namespace csv
{
	/// <summary>
	/// A table read from CSV text: the first line names the columns, each later line is a row, and
	/// a row's key is its first field. Fields may be quoted ("a,b", "" for a quote, line breaks
	/// inside). A missing row, key or column selects an empty string.
	/// </summary>
	public class Table
	{
		private List<string> mColumns = new List<string>();
		private Dictionary<string, int> mColumnIndex = new Dictionary<string, int>();
		private List<string[]> mRows = new List<string[]>();
		private Dictionary<string, int> mKeyIndex = new Dictionary<string, int>();

		public int Count
		{
			get { return mRows.Count; }
		}

		public void Clear()
		{
			mColumns.Clear();
			mColumnIndex.Clear();
			mRows.Clear();
			mKeyIndex.Clear();
		}

		public void InitFromString(string data)
		{
			Clear();
			List<List<string>> lines = ParseLines(data.TrimStart('\uFEFF'));
			if (lines.Count == 0)
			{
				return;
			}
			SetColumns(lines[0]);
			for (int i = 1; i < lines.Count; ++i)
			{
				AddRow(lines[i].ToArray());
			}
		}

		public bool RecordExist(string key)
		{
			return mKeyIndex.ContainsKey(key);
		}

		public string Select(int row, string column)
		{
			int col;
			if (row < 0 || row >= mRows.Count || !mColumnIndex.TryGetValue(column, out col))
			{
				return string.Empty;
			}
			string[] fields = mRows[row];
			return col < fields.Length ? fields[col] : string.Empty;
		}

		public string Select(string key, string column)
		{
			int row;
			if (!mKeyIndex.TryGetValue(key, out row))
			{
				return string.Empty;
			}
			return Select(row, column);
		}

		/// <summary>
		/// Binary form: the column count and names, then the row count and each row's field count
		/// and fields.
		/// </summary>
		public void WriteDataToWritter(ref BinaryWriter writer)
		{
			writer.Write(mColumns.Count);
			foreach (string column in mColumns)
			{
				writer.Write(column);
			}
			writer.Write(mRows.Count);
			foreach (string[] fields in mRows)
			{
				writer.Write(fields.Length);
				foreach (string field in fields)
				{
					writer.Write(field);
				}
			}
			writer.Flush();
		}

		public void ReadDataFromReader(ref BinaryReader reader)
		{
			Clear();
			int count = reader.ReadInt32();
			List<string> columns = new List<string>(count);
			for (int i = 0; i < count; ++i)
			{
				columns.Add(reader.ReadString());
			}
			SetColumns(columns);
			count = reader.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				string[] fields = new string[reader.ReadInt32()];
				for (int j = 0; j < fields.Length; ++j)
				{
					fields[j] = reader.ReadString();
				}
				AddRow(fields);
			}
		}

		private void SetColumns(List<string> columns)
		{
			for (int i = 0; i < columns.Count; ++i)
			{
				string name = columns[i].Trim();
				mColumns.Add(name);
				if (!mColumnIndex.ContainsKey(name))
				{
					mColumnIndex.Add(name, i);
				}
			}
		}

		private void AddRow(string[] fields)
		{
			// The first row with a key keeps it.
			if (fields.Length > 0 && !mKeyIndex.ContainsKey(fields[0]))
			{
				mKeyIndex.Add(fields[0], mRows.Count);
			}
			mRows.Add(fields);
		}

		/// <summary>
		/// Splits the text into lines of fields; blank lines are skipped.
		/// </summary>
		private static List<List<string>> ParseLines(string data)
		{
			List<List<string>> lines = new List<List<string>>();
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			bool lineHasText = false;
			for (int i = 0; i < data.Length; ++i)
			{
				char c = data[i];
				if (quoted)
				{
					if (c != '"')
					{
						field.Append(c);
					}
					else if (i + 1 < data.Length && data[i + 1] == '"')
					{
						field.Append('"');
						++i;
					}
					else
					{
						quoted = false;
					}
				}
				else if (c == '"')
				{
					quoted = true;
					lineHasText = true;
				}
				else if (c == ',')
				{
					fields.Add(field.ToString());
					field.Length = 0;
					lineHasText = true;
				}
				else if (c == '\r' || c == '\n')
				{
					if (lineHasText || field.Length > 0)
					{
						fields.Add(field.ToString());
						lines.Add(fields);
						fields = new List<string>();
					}
					field.Length = 0;
					lineHasText = false;
				}
				else
				{
					field.Append(c);
				}
			}
			if (lineHasText || field.Length > 0)
			{
				fields.Add(field.ToString());
				lines.Add(fields);
			}
			return lines;
		}
	}
}
