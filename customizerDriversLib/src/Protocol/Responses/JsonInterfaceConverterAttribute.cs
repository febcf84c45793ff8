/*
 * A variant of JsonConverterAttribute that can be placed on an interface, at most once per
 * interface, passing the converter type straight to the base.
 */
using System;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
    public class JsonInterfaceConverterAttribute : JsonConverterAttribute
    {
        public JsonInterfaceConverterAttribute(Type converterType) : base(converterType)
        {
        }
    }
}
