/*
 * Drives a panel for adding or editing a student. ToggleChanged shows the English section, the
 * Spanish section or both, based on the three language toggles, then repositions the table so the
 * layout closes up. SetClassData only stores the class. OnEnable sets the add-mode title and
 * button texts. LoadKidData switches to edit mode, replaces those texts, fills the name fields and
 * selects the toggle that matches the kid's track. Hide destroys the whole panel.
 */
using UnityEngine;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;

public class AddKid : MonoBehaviour
{

    [Header("Toggles")]
    public UIToggle English_Toggle;
    public UIToggle All_Toggle;
    public UIToggle Spanish_Toogle;
    public GameObject EnglishSection;
    public GameObject SpanishSection;

    public UITable Table;

    [Header("Input Fields")]
    public UIInput Username_Input;
    public UIInput Password_Input;
    public UIInput FirstName_Input;
    public UIInput LastName_Input;
    public GradesScrollpicker Grade_Spicker;
    public BenchmarkScrollpicker Benchmark_Spicker;

    public ReadingLevelScrollpicker English_Reading_Spicker;
    public MathScrollpicker English_Math_Spicker;
    public ELAScrollpicker English_ELA_Spicker;

    public ReadingLevelScrollpicker Spanish_Reading_Spicker;
    public MathScrollpicker Spanish_Math_Spicker;
    public ELAScrollpicker Spanish_ELA_Spicker;

    public string Title;
    public string ConfirmButton;

    private ClassData _cd;

    private bool _isEdit;

    private KidData _data;

    /// <summary>
    /// The checks run in the order All, English, Spanish, so All wins if more than one reports
    /// true; when none is on, neither section changes and the table is not repositioned.
    /// </summary>
    public void ToggleChanged()
    {
        if (All_Toggle.value)
        {
            EnglishSection.SetActive(true);
            SpanishSection.SetActive(true);
            Table.Reposition();
        }
        else if (English_Toggle.value)
        {
            EnglishSection.SetActive(true);
            SpanishSection.SetActive(false);
            Table.Reposition();
        }
        else if (Spanish_Toogle.value)
        {
            EnglishSection.SetActive(false);
            SpanishSection.SetActive(true);
            Table.Reposition();
        }
    }

    /// <summary>
    /// Destroying the panel's GameObject discards any typed values and the edit state along with
    /// it.
    /// </summary>
    public void Hide()
    {
        Destroy(gameObject);
    }

    public void SetClassData(ClassData cd)
    {
        _cd = cd;
    }

    /// <summary>
    /// These add-mode texts are replaced by LoadKidData, which therefore has to run after this or
    /// the edit texts are overwritten again.
    /// </summary>
    void OnEnable()
    {
        Title = Localization.Get("prefab_teachermyclasses_kids_addkid");
        ConfirmButton = Localization.Get("prefab_register_register");
    }

    public void LoadKidData(KidData kidData)
    {
        _data = kidData;
        _isEdit = true;

        Title = Localization.Get("prefab_addkid_editStudent");
        ConfirmButton = Localization.Get("gamelist_creategame_gamesave");

        Username_Input.value = kidData.username;
        FirstName_Input.value = kidData.firstname;
        LastName_Input.value = kidData.lastname;

        // Track 1 shows both sections, 3 Spanish only and 2 English only; any other track value
        // leaves the toggles and sections as they were.
        if (kidData.track == 1)
        {
            All_Toggle.Set(true, true);
            EnglishSection.SetActive(true);
            SpanishSection.SetActive(true);
            Table.Reposition();
        }
        else if (kidData.track == 3)
        {
            Spanish_Toogle.Set(true, true);
            EnglishSection.SetActive(false);
            SpanishSection.SetActive(true);
            Table.Reposition();
        }
        else if (kidData.track == 2)
        {
            English_Toggle.Set(true, true);
            EnglishSection.SetActive(true);
            SpanishSection.SetActive(false);
            Table.Reposition();
        }
    }
}
