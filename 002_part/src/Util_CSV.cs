/*
 * Parses tab-separated text into rows of DataDictionary and stores the list under a data name. The
 * first line gives the column names. Each later line becomes a row, unless it starts with # or a
 * quoted # or its first field is empty. A row stores its first value as "name" and its later
 * values under the matching column names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Util_CSV
{
    public Dictionary<string, List<DataDictionary>> m_data;

    public void LoadCSV(string dataName, TextAsset textAsset)
    {
        if (m_data == null)
        {
            m_data = new Dictionary<string, List<DataDictionary>>();
        }

        // Rows split only on CRLF, so text with bare LF line endings stays a single row.
        string[] csvRaw = textAsset.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        string[] columns = csvRaw[0].Split('\t');

        // Nulled so the row loop below skips the header.
        csvRaw[0] = null;

        // Column 0 is not trimmed because its value is stored under "name" instead.
        for (int i = 1; i < columns.Length; ++i)
        {
            columns[i] = columns[i].Trim();
        }

        List<DataDictionary> list = new List<DataDictionary>();

        foreach (string row in csvRaw)
        {
            if (row != null && !row.StartsWith("#") && !row.StartsWith("\"#"))
            {
                string[] values = row.Split('\t');
                if (values.Length > 0 && values[0].Length > 0)
                {
                    DataDictionary add = new DataDictionary();

                    add.SetValue("name", values[0]);

                    // A row must not have more fields than the header, or columns[i] is out of
                    // range.
                    for (int i = 1; i < values.Length; i++)
                    {
                        add.SetValue(columns[i], values[i]);
                    }

                    list.Add(add);
                }
            }
        }

        // Dictionary.Add throws if the same dataName is loaded a second time.
        m_data.Add(dataName, list);
    }

}
