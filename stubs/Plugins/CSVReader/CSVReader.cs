// Stands in for the community CSVReader script: reads comma-separated rows, with quoted fields holding commas, doubled quotes and line breaks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class CSVReader : IDisposable
{
    readonly TextReader m_reader;

    /// <summary>The fields of the row read by the last NextRow.</summary>
    public string[] Tokens { get; private set; }

    public CSVReader(TextReader reader)
    {
        m_reader = reader;
    }

    /// <summary>Reads the next row into Tokens; false at the end of the text.</summary>
    public bool NextRow()
    {
        if (m_reader.Peek() < 0)
        {
            Tokens = null;
            return false;
        }
        var fields = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        while (true)
        {
            int c = m_reader.Read();
            if (quoted)
            {
                if (c < 0) break;
                if (c != '"') field.Append((char)c);
                else if (m_reader.Peek() == '"') field.Append((char)m_reader.Read());
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
            else if (c == '\r') continue;
            else if (c == '\n' || c < 0) break;
            else field.Append((char)c);
        }
        fields.Add(field.ToString());
        Tokens = fields.ToArray();
        return true;
    }

    public void Dispose()
    {
        m_reader.Dispose();
    }
}
