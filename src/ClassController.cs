/*
 * Shows one class: Title takes the class name, old items in KidsGrid are destroyed, and one KidUI
 * item per student is added with a null second argument. The grid is then laid out.
 */
using UnityEngine;
using SybeNex.Models;

public class ClassController : MonoBehaviour 
{

    public string Title;

    public UIGrid KidsGrid;

    public GameObject KidPrefab;

    public void LoadClassInformation(ClassData data)
    {
        Title = data.name;

        foreach (Transform t in KidsGrid.transform)
        {
            Destroy(t.gameObject);
        }

        foreach (KidData kdata in data.students)
        {
            GameObject kid = NGUITools.AddChild(KidsGrid.gameObject, KidPrefab);
            kid.GetComponent<KidUI>().LoadKidInformation(kdata, null);
        }

        KidsGrid.repositionNow = true;
        KidsGrid.Reposition();
    }
	
}
