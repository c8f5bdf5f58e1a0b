// Stand-in for NGUI's containers (Tasharen): UIWidgetContainer, UIGrid, UITable.
// Reposition takes the active children (child order; UITable then sorts with onCustomSort when set) and stacks
// them in one column, CellHeight apart. repositionNow repositions on the next Update; both reposition in Start.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
    internal const float CellHeight = 100f;

    internal static List<Transform> ActiveChildren(Transform parent)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (child != null && child.gameObject.activeSelf)
                list.Add(child);
        }
        return list;
    }

    internal static void LayOutColumn(List<Transform> list)
    {
        for (int i = 0; i < list.Count; ++i)
            list[i].localPosition = new Vector3(0f, -i * CellHeight, 0f);
    }
}

// What UIGrid and UITable share: repositionNow lays the children out on the next Update, Start lays them out once.
public abstract class UIChildLayout : UIWidgetContainer
{
    private bool due;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                due = true;
                enabled = true;
            }
        }
    }

    private void Start()
    {
        Reposition();
    }

    private void Update()
    {
        if (due)
            Reposition();
    }

    public virtual void Reposition()
    {
        due = false;
    }
}

public class UIGrid : UIChildLayout
{
    public List<Transform> GetChildList()
    {
        return ActiveChildren(transform);
    }

    public override void Reposition()
    {
        base.Reposition();
        LayOutColumn(GetChildList());
    }
}

public class UITable : UIChildLayout
{
    public Comparison<Transform> onCustomSort;

    public override void Reposition()
    {
        base.Reposition();
        List<Transform> list = ActiveChildren(transform);
        if (onCustomSort != null)
            list.Sort(onCustomSort);
        LayOutColumn(list);
    }
}
