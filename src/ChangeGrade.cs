/*
 * On click, passes the configured Index to the controller's ChangeGradeId.
 */
using UnityEngine;

public class ChangeGrade : MonoBehaviour
{
    public Gamelist_Controller Controller;
    public uint Index;

    void OnClick()
    {
        Controller.ChangeGradeId(Index);
    }
}
