using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The NGUI picker panel that OpenScrollpicker fills: one column a list of texts, one selected
/// text a column. Confirm hands the choice back to the owner, cancel closes it unsaved.
/// </summary>
public class ScrollPicker : MonoBehaviour
{
    OpenScrollpicker _owner;
    List<List<string>> _columns = new List<List<string>>();
    List<int> _selected = new List<int>();

    /// <summary>
    /// Each column starts at its first value; the first UILabel under the panel shows the title.
    /// The lists are copied: rows the owner adds later show only when it loads the picker again.
    /// </summary>
    public void LoadScrollpicker(string title, List<List<string>> values, OpenScrollpicker owner)
    {
        _owner = owner;
        _columns = new List<List<string>>();
        _selected = new List<int>();
        if (values != null)
        {
            foreach (List<string> column in values)
            {
                _columns.Add(column == null ? new List<string>() : new List<string>(column));
                _selected.Add(0);
            }
        }

        UILabel label = gameObject.GetComponentInChildren<UILabel>(true);
        if (label != null)
        {
            label.text = title;
        }
    }

    /// <summary>
    /// The selected text of a column; "" for a missing or empty column.
    /// </summary>
    public string GetValue(int column)
    {
        if (column < 0 || column >= _columns.Count || _columns[column].Count == 0)
            return string.Empty;
        return _columns[column][_selected[column]];
    }

    /// <summary>
    /// Selects by text; a text the column does not hold leaves the selection as it was.
    /// </summary>
    public void SetValue(string value, int column)
    {
        if (column < 0 || column >= _columns.Count)
            return;
        int index = _columns[column].IndexOf(value);
        if (index >= 0)
        {
            _selected[column] = index;
        }
        else
        {
            Debug.Log("ScrollPicker: no \"" + value + "\" in column " + column);
        }
    }

    /// <summary>
    /// The user scrolls a column to a row.
    /// </summary>
    public void Select(int column, int index)
    {
        if (column < 0 || column >= _columns.Count || index < 0 || index >= _columns[column].Count)
            return;
        _selected[column] = index;
    }

    public void OnConfirm()
    {
        gameObject.SetActive(false);
        if (_owner != null)
        {
            _owner.HidePanel();
        }
    }

    public void OnCancel()
    {
        gameObject.SetActive(false);
        if (_owner != null)
        {
            _owner.DontSave();
        }
    }
}
