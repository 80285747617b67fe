/*
 * Serializes and deserializes objects to and from JSON through Json.NET, using one shared settings
 * object for every call. The settings write ISO dates, leave out null members, write enums as
 * camelCase strings and add two custom converters. TimeSpanConverter stores durations as XML
 * duration strings. DictionaryConverter reads Guid-to-nullable-Guid maps that arrive as arrays of
 * Key/Value objects. Each public method builds a fresh JsonSerializer from the same settings, so
 * the settings object is only read and never changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Helpers
{
    public static class JsonHelper
    {
        /// <summary>
        /// A change here affects every FromJson and ToJson call. With NullValueHandling.Ignore,
        /// properties that are null are left out of the output rather than written as null.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateFormatString = "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
                {
                    new StringEnumConverter { CamelCaseText = true },
                    new TimeSpanConverter(),
                    new DictionaryConverter()
                }
        };

        #region TimeSpanConverter: конвертер для десериализации елементов типа TimeSpan в формат JSON string.

        /// <summary>
        /// Writes a TimeSpan as an XML/ISO 8601 duration string rather than as Json.NET's default
        /// form; for example, 1 hour 30 minutes is written as "PT1H30M".
        /// </summary>
        public class TimeSpanConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var str = XmlConvert.ToString((TimeSpan)value);
                serializer.Serialize(writer, str);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                // A JSON null is returned as null so that TimeSpan? properties can stay empty. Any
                // other token is read as a string and parsed with XmlConvert, which throws
                // FormatException on text that is not a valid duration.
                return reader.TokenType == JsonToken.Null ? null :  XmlConvert.ToTimeSpan(serializer.Deserialize<string>(reader));
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
            }
        }

        #endregion

        #region DictionaryConverter: конвертер для решения проблемы c сервером (Dictionary).

        /// <summary>
        /// Reads a dictionary that arrives as a JSON array of objects with Key and Value fields
        /// instead of a JSON object.
        /// </summary>
        public class DictionaryConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                // For each array element, Key is parsed as a Guid, and an empty Value becomes
                // null. For example, [{"Key":"<guid A>","Value":""}] becomes {A → null}. A
                // duplicate Key makes ToDictionary throw ArgumentException, and a malformed Guid
                // makes Guid.Parse throw FormatException.
                return JArray.Load(reader).ToDictionary(
                    el => Guid.Parse(el["Key"].ToString()),
                    el => !String.IsNullOrEmpty(el["Value"].ToString())
                        ? Guid.Parse(el["Value"].ToString())
                        : default(Guid?));
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(IDictionary<Guid, Guid?>).IsAssignableFrom(objectType);
            }

            /// <summary>
            /// Because CanWrite is false, Json.NET does not use this converter when writing, so the
            /// throwing WriteJson is never reached through the serializer.
            /// </summary>
            public override bool CanWrite
            {
                get { return false; }
            }
        }

        #endregion

        public static T FromJson<T>(this Stream stream)
        {
            var serializer = JsonSerializer.Create(SerializerSettings);
            // Disposing the StreamReader also closes the stream passed in, so the caller cannot
            // reuse it after this call.
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<T>(reader);
            }
        }
        
        public static string ToJson(this object value)
        {
            var serializer = JsonSerializer.Create(SerializerSettings);
            using (var sw = new StringWriter())
            using (var jw = new JsonTextWriter(sw))
            {
                serializer.Serialize(jw, value);
                return sw.ToString();
            }
        }

        public static T FromJson<T>(this string value)
        {
            var serializer = JsonSerializer.Create(SerializerSettings);
            using (var sr = new StringReader(value))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<T>(reader);
            }
        }
    }
}
