/*
 * Holds one mobile network code entry with its id, type, country, mcc and mnc codes, brand,
 * operator, status, bands, notes and logo. Every property has a public setter, and there is a
 * public parameterless constructor with no JsonConstructor attribute, so System.Text.Json creates
 * the object empty and fills it through the setters using the JsonPropertyName names. The full
 * constructor and DeserializeMccMnc offer a second route that reads a JsonElement and passes every
 * value to that constructor. Because the properties stay settable, any holder of an instance can
 * change its fields afterwards.
 */
#nullable disable

using System.Text.Json;
using System.Text.Json.Serialization;
using Azure.Core;

namespace Antenas.Maui.ApiClient.Models
{
    /// Mcc Mnc (PLMN - Public Land Mobile Network )
    public class MccMnc
    {
        /// <summary>
        /// These JsonPropertyName strings must match the names checked in DeserializeMccMnc, or the
        /// two deserialization routes will fill different fields from the same JSON.
        /// </summary>
        [JsonPropertyName("id")]
        public int? Id { get; set; }
        [JsonPropertyName("type")]
        public MccMncType? Type { get; set; }
        [JsonPropertyName("countryName")]
        public string CountryName { get; set; }
        [JsonPropertyName("countryCode")]
        public string CountryCode { get; set; }
        /// <summary>
        /// Mcc and Mnc are strings, so text such as "01" keeps its leading zero and is a different
        /// value from "1".
        /// </summary>
        [JsonPropertyName("mcc")]
        public string Mcc { get; set; }
        [JsonPropertyName("mnc")]
        public string Mnc { get; set; }
        [JsonPropertyName("brand")]
        public string Brand { get; set; }
        [JsonPropertyName("operator")]
        public string Operator { get; set; }
        [JsonPropertyName("status")]
        public string Status { get; set; }
        [JsonPropertyName("bands")]
        public string Bands { get; set; }
        [JsonPropertyName("notes")]
        public string Notes { get; set; }
        [JsonPropertyName("logo")]
        public string Logo { get; set; }

        /// <summary> Initializes a new instance of <see cref="MccMnc"/>. </summary>
        public MccMnc()
        {
        }

        /// <summary> Initializes a new instance of <see cref="MccMnc"/>. </summary>
        public MccMnc(int? id, MccMncType? type, string countryName, string countryCode, string mcc, string mnc, string brand, string @operator, string status, string bands, string notes, string logo)
        {
            // Values are stored exactly as given, with no validation, and null is accepted for
            // every argument.
            Id = id;
            Type = type;
            CountryName = countryName;
            CountryCode = countryCode;
            Mcc = mcc;
            Mnc = mnc;
            Brand = brand;
            Operator = @operator;
            Status = status;
            Bands = bands;
            Notes = notes;
            Logo = logo;
        }

        /// <summary>
        /// Only code in the same assembly can call this method. It follows the same pattern as the
        /// other models: exact, case-sensitive name matching, unknown properties ignored, and a
        /// repeated key overwritten by its later value.
        /// </summary>
        internal static MccMnc DeserializeMccMnc(JsonElement element)
        {
            Optional<int> id = default;
            Optional<MccMncType> type = default;
            Optional<string> countryName = default;
            Optional<string> countryCode = default;
            Optional<string> mcc = default;
            Optional<string> mnc = default;
            Optional<string> brand = default;
            Optional<string> @operator = default;
            Optional<string> status = default;
            Optional<string> bands = default;
            Optional<string> notes = default;
            Optional<string> logo = default;
            foreach (var property in element.EnumerateObject())
            {
                if (property.NameEquals("id"))
                {
                    // An explicit null for id is skipped so Id ends up null; calling GetInt32 on a
                    // Null value kind would throw InvalidOperationException.
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    id = property.Value.GetInt32();
                    continue;
                }
                if (property.NameEquals("type"))
                {
                    if (property.Value.ValueKind == JsonValueKind.Null)
                    {
                        continue;
                    }
                    // The integer is wrapped in MccMncType without a range check.
                    type = new MccMncType(property.Value.GetInt32());
                    continue;
                }
                // String properties skip the null check because GetString returns null for a JSON
                // null; a non-string value makes GetString throw InvalidOperationException.
                if (property.NameEquals("countryName"))
                {
                    countryName = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("countryCode"))
                {
                    countryCode = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("mcc"))
                {
                    mcc = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("mnc"))
                {
                    mnc = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("brand"))
                {
                    brand = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("operator"))
                {
                    @operator = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("status"))
                {
                    status = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("bands"))
                {
                    bands = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("notes"))
                {
                    notes = property.Value.GetString();
                    continue;
                }
                if (property.NameEquals("logo"))
                {
                    logo = property.Value.GetString();
                    continue;
                }
            }
            // Only Id and Type go through ToNullable; the ten strings are passed by Value. For
            // example, {"id":7,"mcc":"214","type":null} gives Id 7, Mcc "214" and Type null.
            return new MccMnc(Optional.ToNullable(id), Optional.ToNullable(type), countryName.Value, countryCode.Value, mcc.Value, mnc.Value, brand.Value, @operator.Value, status.Value, bands.Value, notes.Value, logo.Value);
        }
    }
}
