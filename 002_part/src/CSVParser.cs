using System.Collections.Generic;
using System.Text;

/// <summary>
/// Parses comma-separated sheet text into one node per row, keyed by the header row, so a cell is
/// read as row["Name"].AsString(). Fields follow CSV quoting: a quoted field may hold commas, line
/// breaks and doubled quotes. Blank lines give no row, a short row gets empty cells for its
/// missing columns, and cells past the header are dropped.
/// </summary>
public static class CSVParser
{
	public static List<EvvolorNode> LoadCSV(string text)
	{
		List<EvvolorNode> rows = new List<EvvolorNode>();
		List<List<string>> records = ReadRecords(text);
		if (records.Count == 0)
		{
			return rows;
		}

		List<string> header = records[0];
		for (int i = 1; i < records.Count; i++)
		{
			Dictionary<string, object> cells = new Dictionary<string, object>();
			for (int c = 0; c < header.Count; c++)
			{
				cells[header[c]] = c < records[i].Count ? records[i][c] : string.Empty;
			}
			// Built through the generic dictionary so the sheet's nodes are not marked dirty.
			rows.Add(EvvolorNode.CreateFromGenericDictionary(cells));
		}
		return rows;
	}

	static List<List<string>> ReadRecords(string text)
	{
		List<List<string>> records = new List<List<string>>();
		List<string> record = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool lineHasText = false;

		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch != '"')
				{
					field.Append(ch);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (ch == '"')
			{
				quoted = true;
				lineHasText = true;
			}
			else if (ch == ',')
			{
				record.Add(field.ToString());
				field.Length = 0;
				lineHasText = true;
			}
			else if (ch == '\r' || ch == '\n')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				EndRecord(records, ref record, field, lineHasText);
				lineHasText = false;
			}
			else
			{
				field.Append(ch);
				lineHasText = true;
			}
		}
		EndRecord(records, ref record, field, lineHasText);
		return records;
	}

	static void EndRecord(List<List<string>> records, ref List<string> record, StringBuilder field, bool lineHasText)
	{
		if (lineHasText)
		{
			record.Add(field.ToString());
			records.Add(record);
			record = new List<string>();
		}
		field.Length = 0;
	}
}
