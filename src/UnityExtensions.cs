using UnityEngine;

public static class UnityExtensions
{
    /// <summary>
    /// The T on the child at path, or null when the child or the component is missing.
    /// </summary>
    public static T FindComponent<T>(this Transform transform, string path) where T : Component
    {
        Transform child = transform.Find(path);
        return child == null ? null : child.GetComponent<T>();
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }
}
