/*
 * Holds the settings for an indicator tied to comparing the parameter named by CompareParameterKey
 * with CompareRawValue, either as whole values or as a bit field. It also maps the configured type
 * string to an icon type.
 */
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Generated
{
    public class ShowIndicatorValidatorArgs
    {
        [JsonRequired]
        public bool ShowWhenEqualOrBitSet { get; set; }

        // Compare just bitfield
        [System.ComponentModel.DefaultValue(false)]
        public bool IsCompareBitField { get; set; } = false;

        [JsonRequired]
        public string IndicatorMessageKey { get; set; }

        [JsonRequired]
        public string IndicatorTypeString { get; set; }

        [JsonRequired]
        public string CompareParameterKey { get; set; }

        [JsonRequired]
        public uint CompareRawValue { get; set; }

        /// <summary>
        /// System.Text.Json neither reads nor writes this property.
        /// </summary>
        [JsonIgnore]
        public bool ShouldShowIndicator { get; set; }

        public static IndicatorIconType GetIndicatorIconType(string type)
        {
            // Matching ignores case, and any unlisted string falls to Info: "WARN" gives Warn,
            // "alert" gives Info; a null type throws NullReferenceException.
            switch (type.ToLowerInvariant())
            {
                case "warn": return IndicatorIconType.Warn;
                case "error": return IndicatorIconType.Error;
                case "info": default: return IndicatorIconType.Info;
            }
        }
    }
}
