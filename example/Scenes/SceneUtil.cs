// Sets a serialized field (public or private) as the Unity scene would hold it.
using System.Reflection;

public static class SceneUtil
{
    public static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
}
