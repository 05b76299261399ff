using LitJson;

namespace BRIREVAN
{
    /// <summary>
    /// An object that writes itself to JSON and reads itself back.
    /// </summary>
    public interface IJsonSerializable
    {
        JsonWriter Writer(JsonWriter writer);
        string Serialize(bool prettyPrint = true);
        bool Deserialize(string json);
    }
}
