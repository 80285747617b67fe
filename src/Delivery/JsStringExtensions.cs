/*
 * Produces text that can be embedded in JavaScript source: escaped string content, a new Date(...)
 * expression, or escaped serialized JSON.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace Brarovo.Plugin.Delivery.Delivery
{
    public static class JsStringExtensions
    {
        public static string ToJsString(this string someString)
        {
            return JavaScriptStringEncode(someString, false);
        }

        public static string ToJSDateNewObject(this DateTime startTime)
        {
            // JavaScript Date months are zero-based, so 1 is subtracted; for example, month 3
            // (March) is written as 2. The other parts are passed as they are.
            return String.Format("new Date({0}, {1}, {2}, {3}, {4}, {5}, {6})", startTime.Year, startTime.Month - 1, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond);
        }

        public static string ToJsonStringWithoutSpecialSymbols(this object toJsonObject)
        {
            // Serializes with Json.NET's default settings, not JsonHelper's, then escapes the JSON
            // so it fits inside a quoted JavaScript string.
            return JavaScriptStringEncode(JsonConvert.SerializeObject(toJsonObject), false);
        }

        #region Implementation of JavaScriptStringEncode

        private static string JavaScriptStringEncode(string value, bool addDoubleQuotes)
        {
            if (String.IsNullOrEmpty(value))
            {
                return addDoubleQuotes ? @"""""" : String.Empty;
            }

            int len = value.Length;
            bool needEncode = false;
            // The first pass only checks whether escaping is needed, so plain strings are returned
            // without building a new string. It looks for control characters 0–31, double quote,
            // apostrophe, <, > and backslash.
            for (int i = 0; i < len; i++)
            {
                char c = value[i];

                if (c >= 0 && c <= 31 || c == 34 || c == 39 || c == 60 || c == 62 || c == 92)
                {
                    needEncode = true;
                    break;
                }
            }

            if (!needEncode)
            {
                return addDoubleQuotes ? "\"" + value + "\"" : value;
            }

            var sb = new StringBuilder();
            if (addDoubleQuotes)
            {
                sb.Append('"');
            }

            for (int i = 0; i < len; i++)
            {
                char c = value[i];

                if (c >= 0 && c <= 7 || c == 11 || c >= 14 && c <= 31 || c == 39 || c == 60 || c == 62)
                    sb.AppendFormat(@"\u{0:x4}", (int)c);
                else switch ((int)c)
                    {
                        // Backspace, tab, newline, form feed and carriage return use their short
                        // escapes, such as \n.
                        case 8:
                            sb.Append(@"\b");
                            break;

                        case 9:
                            sb.Append(@"\t");
                            break;

                        case 10:
                            sb.Append(@"\n");
                            break;

                        case 12:
                            sb.Append(@"\f");
                            break;

                        case 13:
                            sb.Append(@"\r");
                            break;

                        // Double quote and backslash get a backslash in front; all other
                        // characters are copied unchanged.
                        case 34:
                            sb.Append("\\\"");
                            break;

                        case 92:
                            sb.Append(@"\\");
                            break;

                        default:
                            sb.Append(c);
                            break;
                    }
            }

            if (addDoubleQuotes)
            {
                sb.Append('"');
            }
            return sb.ToString();
        }

        #endregion
    }
}
