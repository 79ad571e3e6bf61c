using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ElraBex.Helper;

/// <summary>
///     Helper class for handling JSON serialization and deserialization operations.
/// </summary>
public static class JsonHelper
{
    /// <summary>
    ///     Deserializes a JSON string to an object of type T asynchronously.
    /// </summary>
    /// <typeparam name="T">The type of the object to deserialize the JSON string into.</typeparam>
    /// <param name="value">The JSON string to deserialize.</param>
    /// <returns>A task representing the deserialized object.</returns>
    public static async Task<T> ToObjectAsync<T>(string value)
    {
        // The work is moved to a thread-pool thread, which keeps large payloads off the calling
        // thread, for example the UI thread.
        return await Task.Run(() => ToObject<T>(value));
    }

    /// <summary>
    ///     Asynchronously converts an object to its JSON string representation.
    /// </summary>
    /// <param name="value">The object to be converted to JSON.</param>
    /// <returns>A Task representing the JSON string representation of the object.</returns>
    public static async Task<string> StringifyAsync(object value)
    {
        return await Task.Run(() => Stringify(value));
    }

    /// <summary>
    ///     Converts a JSON string to an object of the specified type.
    /// </summary>
    /// <typeparam name="T">The type of object to convert to.</typeparam>
    /// <param name="value">The JSON string to convert.</param>
    /// <returns>An object of type T representing the JSON string.</returns>
    public static T ToObject<T>(string value)
    {
        // A null or empty string yields default or throws according to Newtonsoft.Json rules, and
        // malformed JSON throws JsonReaderException.
        return JsonConvert.DeserializeObject<T>(value);
    }

    /// <summary>
    ///     Serializes the specified object to a JSON string.
    /// </summary>
    /// <param name="value">The object to serialize.</param>
    /// <returns>A JSON string representation of the object.</returns>
    public static string Stringify(object value)
    {
        return JsonConvert.SerializeObject(value);
    }
}
