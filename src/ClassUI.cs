/*
 * Stores a class and its SettingsController in LoadInformation; a click then hands that class to
 * ShowClass.
 */
using UnityEngine;
using SybeNex.Models;

public class ClassUI : MonoBehaviour 
{
    public string Title;
    private ClassData _data;
    private SettingsController _controller;

    public void LoadInformation(ClassData cd, SettingsController controller)
    {
        _data = cd;
        _controller = controller;
        Title = _data.name;
    }

    void OnClick()
    {
        _controller.ShowClass(_data);
    }

}
