/*
 * Supplies one shared set of Json.NET settings whose converters read operation records of several
 * types and write dates as UTC ISO strings. Reading an OperationBase goes through
 * JsonCreationConverter.ReadJson. It loads the JSON into a JObject, lets OperationBaseConverter
 * choose the concrete subclass from its OperationType number, and then fills that instance from
 * the same JObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace CALVAREN.License
{
    public static class JsonSettings
    {
        /// <summary>
        /// Dates are shifted to UTC and written to whole seconds with a trailing Z, so fractional
        /// seconds are dropped on output.
        /// </summary>
        private static readonly JsonSerializerSettings Json =
            new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>()
                {
                    new OperationBaseConverter(),
                    new IsoDateTimeConverter()
                    {
                        DateTimeStyles = DateTimeStyles.AdjustToUniversal,
                        DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'"
                    }
                }
            };

        public static JsonSerializerSettings Settings => Json;

        public abstract class JsonCreationConverter<T> : JsonConverter
        {
            protected abstract T Create(Type objectType, JObject jObject);

            /// <summary>
            /// Matches only the exact type T, so a request for a concrete subclass does not use
            /// this converter.
            /// </summary>
            public override bool CanConvert(Type objectType)
            {
                return typeof(T) == objectType;
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                JsonSerializer serializer)
            {
                // Load JObject from stream 
                try
                {
                    var jObject = JObject.Load(reader);

                    // Create target object based on JObject 
                    var target = Create(objectType, jObject);

                    // Populate the object properties 
                    serializer.Populate(jObject.CreateReader(), target);

                    return target;
                }
                catch (JsonReaderException)
                {
                    // Malformed JSON gives null instead of an exception; an unknown OperationType
                    // still throws, because that error is not a JsonReaderException.
                    return null;
                }
            }

            public override void WriteJson(JsonWriter writer, object value,
                JsonSerializer serializer)
            {
                // Serializing a value through this converter throws.
                throw new NotSupportedException();
            }
        }

        internal sealed class OperationBaseConverter:JsonCreationConverter<OperationBase>
        {
            protected override OperationBase Create(Type objectType,JObject jObject)
            {
                // The number stored under OperationType selects the subclass; a value outside the
                // four handled cases reaches the default branch and throws.
                var operationType = (OperationType)jObject["OperationType"].Value<int>();

                switch (operationType)
                {
                    case OperationType.LicenseRequest:
                        return jObject.ToObject<LicenseRequestOperation>();
                    case OperationType.LicenseValidate:
                        return jObject.ToObject<LicenseValidateOperation>();
                    case OperationType.StatisticsGenerate:
                        return jObject.ToObject<StatisticsGenerateOperation>();
                    case OperationType.StatisticsLoad:
                        return jObject.ToObject<StatisticsLoadOperation>();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
