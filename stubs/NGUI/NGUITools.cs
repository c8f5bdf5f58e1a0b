// Stand-in for NGUI's NGUITools (Tasharen): adding, destroying and finding objects in the hierarchy.
// Destroy and DestroyChildren take an object off its parent before destroying it, so a Reposition in the
// same frame leaves it out.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    // A copy of prefab under parent, at the parent's origin with unit scale.
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform) : Object.Instantiate(prefab);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        return go;
    }

    public static void Destroy(Object obj)
    {
        if (obj == null)
            return;
        GameObject go = obj as GameObject;
        if (go != null)
            go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyChildren(this Transform t)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
            children.Add(t.GetChild(i));
        foreach (Transform child in children)
            Destroy(child.gameObject);
    }

    // The first T on go or one of its ancestors.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    public static GameObject GetRoot(GameObject go)
    {
        if (go == null)
            return null;
        Transform t = go.transform;
        while (t.parent != null)
            t = t.parent;
        return t.gameObject;
    }
}
