using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace customizerDriversLib.Utility
{
    public static class StrUtil
    {
        /// <summary>
        /// A readable form of a CBOR tree as CborLib builds it (maps, lists, byte strings, numbers, strings).
        /// </summary>
        public static string CborObjTreeToString(object? tree)
        {
            switch (tree)
            {
                case null:
                    return "null";
                case string s:
                    return $"\"{s}\"";
                case byte[] bytes:
                    return $"h'{ByteArrayToString(bytes)}'";
                case Dictionary<string, object> map:
                    return "{" + string.Join(", ", map.Select(kv => $"{kv.Key}: {CborObjTreeToString(kv.Value)}")) + "}";
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(CborObjTreeToString)) + "]";
                default:
                    return tree.ToString() ?? "";
            }
        }

        /// <summary>
        /// Bytes as a hex string, e.g. "A1636D64".
        /// </summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        /// <summary>
        /// A hex string (e.g. "A1636D64") as bytes.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// A hex string as a JSON array of its bytes, e.g. "A163" -> "[161,99]".
        /// </summary>
        public static string ByteHexStrToJsonArrayByteStr(string hex)
        {
            var sb = new StringBuilder("[");
            sb.Append(string.Join(",", StringToByteArray(hex)));
            sb.Append(']');
            return sb.ToString();
        }
    }
}
