using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;
using System.Globalization;

/// <summary>
/// Writes timestamps with offset text such as "2020-01-02 03:04:05.000000+00".
/// </summary>
public class TimestamptzConverter : DateTimeConverterBase
{
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.Value == null)
            return null;

        // Parsing uses the invariant culture and yields a local or unspecified kind, so reading back
        // is not forced to UTC.
        return DateTime.Parse((string)reader.Value, CultureInfo.InvariantCulture);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        var date = (DateTime)value;
        // Unspecified kinds are treated as local by ToUniversalTime before shifting.
        var utcDate = date.ToUniversalTime();
        writer.WriteValue(utcDate.ToString("yyyy-MM-dd HH:mm:ss.ffffff+00", CultureInfo.InvariantCulture));
    }
}
