using System;

/// <summary>Typed children of a JSONObject, with a fallback when the key is missing or does not parse.</summary>
public static class JSONExtracting
{
    /// <summary>The child under key when it has the given type, else an empty object.</summary>
    public static JSONObject asJSONObject(JSONObject obj, string key, JSONObject.Type type)
    {
        return asCustom(obj, key, child => child.type == type ? child : null, () => null) ?? JSONObject.obj;
    }

    public static T asCustom<T>(JSONObject obj, string key, Func<JSONObject, T> parser, Func<T> fallback)
    {
        JSONObject child = obj.GetField(key);
        if (child == null)
            return fallback();
        try
        {
            return parser(child);
        }
        catch (Exception)
        {
            return fallback();
        }
    }
}
