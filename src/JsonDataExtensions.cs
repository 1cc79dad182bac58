using LitJson;

/// <summary>
/// The code asks JsonData.Contains(key); LitJson names it ContainsKey.
/// </summary>
public static class JsonDataExtensions
{
    public static bool Contains(this JsonData data, string key)
    {
        return data != null && data.IsObject && data.ContainsKey(key);
    }
}
