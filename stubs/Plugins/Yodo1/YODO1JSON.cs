// Stands in for the Yodo1 SDK's JSON helper (Yodo1SDKJson.YODO1JSON): encodes tables, lists, strings and numbers.
using System.Collections;
using System.Globalization;
using System.Text;

namespace Yodo1SDKJson
{
    public static class YODO1JSON
    {
        public static string jsonEncode(object value)
        {
            var sb = new StringBuilder();
            Encode(value, sb);
            return sb.ToString();
        }

        static void Encode(object value, StringBuilder sb)
        {
            if (value == null)
                sb.Append("null");
            else if (value is string s)
                Quote(s, sb);
            else if (value is bool b)
                sb.Append(b ? "true" : "false");
            else if (value is IDictionary table)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in table)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Quote(entry.Key.ToString(), sb);
                    sb.Append(':');
                    Encode(entry.Value, sb);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable list)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Encode(item, sb);
                }
                sb.Append(']');
            }
            else
                sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static void Quote(string s, StringBuilder sb)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }
}
