/*
 * Builds an NGUI scroll-picker popup from serialized columns of strings and keeps the chosen value
 * in Value0, or a month/day/year text in ValueDate for date pickers. Awake finds the UI root, and
 * Start fills date columns and defaults. OnClick or SetValue creates the popup child on first use
 * and hands it the columns; later clicks only reactivate it. HidePanel reads the selection back;
 * for a localized language picker with ShouldChangeLanguage, it switches the app language,
 * relabels the options and destroys the popup so the next open rebuilds it. The language options
 * sit at fixed positions in the first column: English at index 0, Spanish at 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SybeNex.Utility;

public class OpenScrollpicker : MonoBehaviour 
{
    /// <summary>
    /// When true, HidePanel raises GameEvents.ScrollpickerClosed after storing the selection.
    /// </summary>
    public bool ShouldTriggerClosedEvent = true;
    /// <summary>
    /// Localization key for the popup heading.
    /// </summary>
    public string Title;
    /// <summary>
    /// Prefab added under the UI root. Its ScrollPicker component receives the columns.
    /// </summary>
    public GameObject Scrollpicker;

    [System.Serializable]
    public class ScrollList
    {
        /// <summary>
        /// Entries of one column. With ShouldBeLocalized they start as localization keys and are
        /// overwritten in place with translated text when the popup is built.
        /// </summary>
        public string[] values;
    }

    /// <summary>
    /// One ScrollList per picker column, in column order.
    /// </summary>
    public ScrollList[] Values;
    /// <summary>
    /// The popup object. Null means the next OnClick or SetValue builds it anew.
    /// </summary>
    public GameObject _instance;

    protected ScrollPicker _scrollPicker;

    /// <summary>
    /// Found once in Awake by the object name "UI Root". SetValue and SetValueForDate look the root
    /// up again by the same name.
    /// </summary>
    protected GameObject _uiRoot;

    void Awake()
    {
        _uiRoot = GameObject.Find("UI Root");
    }

    /// <summary>
    /// Makes Start replace Values with month, day and year columns, and keeps a newly built popup
    /// inactive in OnClick.
    /// </summary>
    public bool IsDate;
    
    public virtual void OnClick()
    {
        if(_instance == null)
        {
            // Translation overwrites Values, so later reads see text rather than keys.
            if (ShouldBeLocalized)
            {
                foreach (var group in Values)
                {
                    for (int j = 0; j < group.values.Length; j++)
                    {
                        group.values[j] = Localization.Get(group.values[j]);
                    }
                }
            }

            _instance = NGUITools.AddChild(_uiRoot, Scrollpicker);  
	     
            if(!IsDate)
                _instance.SetActive(true);

            // Each column is copied to its own list for the picker.
            List<List<string>> toSend = new List<List<string>>();  

            foreach (var group in Values)
            {
                toSend.Add(group.values.ToList());
            }  
            
	        _scrollPicker = _instance.GetComponent<ScrollPicker>();
            _scrollPicker.LoadScrollpicker(Localization.Get(Title), toSend, this);
        }
        else
        {
            _instance.SetActive(true);
        }
    }

	/// <summary>
	/// Language names compared with Localization.language, and the indexes of the two language
	/// options in the first column.
	/// </summary>
	static string LOCALIZE_LANG_ENGLISH = "English";
	static string LOCALIZE_LANG_SPANISH = "Spanish";
	static int OPTION_ENGLISH = 0;
	static int OPTION_SPANISH = 1;
	
    public bool ShouldBeLocalized;
    public bool ShouldChangeLanguage;

    void Start()
    {
        if(IsDate)
        {
            this.Values = new ScrollList [3];
            ScrollList month = new ScrollList();

            // Any language other than Spanish gets the English month names.
            if(Localization.language != "Spanish")
                month.values = new string[]{"Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec"};
            else if(Localization.language == "Spanish")
                month.values = new string[]{"Ene","Feb","Mar","Abr","May","Jun","Jul","Ago","Sep","Oct","Nov","Dic"};
            
            this.Values[0] = month;
            ScrollList day = new ScrollList();
            day.values = new string[31];
            // The day column always lists 1 to 31, whatever the month.
            for(int i = 1; i <= 31; i++ )
            {
                day.values[i-1] = i.ToString();
            }
            this.Values[1] = day;
            ScrollList year = new ScrollList();
            year.values = new string[5];
            // The year column holds the current year and the four after it; for example, current
            // year Y gives Y to Y+4.
            int currentYear = System.DateTime.Now.Year;
            for(int j = 0; j <5; j++)
            {
                year.values[j] = (j+currentYear).ToString();
            }         
            this.Values[2] = year;
        }

        // Defaults apply only when nothing, such as SetValue, set a value before Start.
        if(this.Value0 == null)
        {
			// For a language picker, the default is the option for the current language, and the
			// app language setting is pushed again to match.
			if (ShouldBeLocalized)
			{
                if (Localization.language == LOCALIZE_LANG_ENGLISH)
				{
					this.Value0 = Localization.Get(Values[0].values[OPTION_ENGLISH]);
                  
                    //update the language default incase it wasn't already, this is handled elsewhere        					
                    GeniuSingleton<SybeNex.ValleRa>.Instance.UpdateLanguage(SybeNex.Events.Language.LanguageType.English);
				}
                else if (Localization.language == LOCALIZE_LANG_SPANISH)
				{
					this.Value0 = Localization.Get(Values[0].values[OPTION_SPANISH]);
                  
                     //update the language default incase it wasn't already, this is handled elsewhere        
                    GeniuSingleton<SybeNex.ValleRa>.Instance.UpdateLanguage(SybeNex.Events.Language.LanguageType.Spanish);
				}
			}
			
            // A date picker gets a default date of today, e.g. "Mar/7/2025" in English.
            if(IsDate)
            {
                // Month - 1 turns the 1-based month into an index of the month column. Day and
                // year come straight from the clock.
                this.ValueDate = string.Format("{0}/{1}/{2}",Values[0].values[System.DateTime.Now.Month - 1],System.DateTime.Now.Day,
                                           System.DateTime.Now.Year);
            }
        }
    }

    string _value0;
    /// <summary>
    /// A plain wrapper over _value0 with no checks. Subclasses store the selected label here.
    /// </summary>
    public string Value0
    {
        get
        {
            return _value0;
        }

        set
        {
            _value0 = value;
        }
    }

    string _valueDate;

    /// <summary>
    /// The date selection as month/day/year text.
    /// </summary>
    public string ValueDate
    {
        get
        {
            return _valueDate;
        }

        set
        {
            _valueDate = value;
        }
    }

    /// <summary>
    /// Reads column 0 into Value0 and columns 0 to 2 into ValueDate, then hides the popup. With no
    /// ScrollPicker yet, both become empty.
    /// </summary>
    public virtual void HidePanel()
    {
        _value0 = _scrollPicker == null ? string.Empty : _scrollPicker.GetValue(0);
        _valueDate = _scrollPicker == null ? string.Empty : string.Format("{0}/{1}/{2}", _scrollPicker.GetValue(0),_scrollPicker.GetValue(1),_scrollPicker.GetValue(2));
        _instance.SetActive(false);

        if (ShouldBeLocalized)
        {
            // Both the English and the Spanish label of an option are matched, because the options
            // show in the current language.
            if (Value0 == "English" || Value0 == "Inglés")
            {
                if (ShouldChangeLanguage)
                {
                    Localization.language = "English";
                    PlayerPrefs.SetString("Language", "English");

                    // Search language code: 0 here for English, 1 in the Spanish branch.
                    InformationController.Search.Language = 0;

                    // The two options are retranslated in the new language at their fixed indexes.
                    this.Values[0].values[OPTION_ENGLISH] = Localization.Get("lang_english");
                    this.Values[0].values[OPTION_SPANISH] = Localization.Get("lang_spanish");
                    // Destroying the instance makes the next open rebuild the picker with the
                    // relabelled options.
                    Destroy(this._instance);
                    this._instance = null;
                    // Value0 becomes the option text in the new language, so it matches the
                    // rebuilt picker.
                    this._value0 = Localization.Get("lang_english");
                    GeniuSingleton<SybeNex.ValleRa>.Instance.UpdateLanguage(SybeNex.Events.Language.LanguageType.English);
                }
            }
        }

        if (ShouldBeLocalized)
        {
            if (Value0 == "Spanish" || Value0 == "Español")
            {
                if (ShouldChangeLanguage)
                {                                 
                    Localization.language = "Spanish";
                    PlayerPrefs.SetString("Language", "Spanish");

                    InformationController.Search.Language = 1;

                    this.Values[0].values[OPTION_ENGLISH] = Localization.Get("lang_english");
                    this.Values[0].values[OPTION_SPANISH] = Localization.Get("lang_spanish");
                    Destroy(this._instance);
                    this._instance = null;

                    this._value0 = Localization.Get("lang_spanish");
                    GeniuSingleton<SybeNex.ValleRa>.Instance.UpdateLanguage(SybeNex.Events.Language.LanguageType.Spanish);
                }
            }
        }

        if (ShouldTriggerClosedEvent)
        {
            // Raised for every close, whether or not the language changed.
            GameEvents.ScrollpickerClosed();
        }
    }

    /// <summary>
    /// Hides the popup without reading the selection or raising the closed event, so Value0 and
    /// ValueDate keep their previous values.
    /// </summary>
    public void DontSave()
    {
        _instance.SetActive(false);
    }

    /// <summary>
    /// Builds the picker when no instance exists yet; on every call selects the value and keeps it
    /// in Value0.
    /// </summary>
    public virtual void SetValue(string value, int column = 0)
    {        
        if (this._instance == null)
        {
            this._instance = NGUITools.AddChild(GameObject.Find("UI Root"), this.Scrollpicker);
            List<List<string>> toSend = new List<List<string>>();
            
            if (ShouldBeLocalized)
            {
                foreach (var group in Values)
                {
                    for (int j = 0; j < group.values.Length; j++)
                    {
                        group.values[j] = Localization.Get(group.values[j]);
                    }
                }
            }
            
            foreach (var group in Values)
            {
                toSend.Add(group.values.ToList());
            }

            _scrollPicker = this._instance.GetComponent<ScrollPicker>();
            _scrollPicker.LoadScrollpicker(Localization.Get(Title), toSend, this);
        }
        // column picks which picker column receives the value, but Value0 is set to value whatever
        // the column.
        _scrollPicker.SetValue(value, column);
        this.Value0 = value;
    }


    
    /// <summary>
    /// Acts only when no popup exists: it builds fresh date columns, selects month, day and year,
    /// and stores the picker's reading in ValueDate. When a popup is already built, the call
    /// changes nothing.
    /// </summary>
    public void SetValueForDate(string day, string month, string year)
    {        		
        if (this._instance == null)
        {
            this._instance = NGUITools.AddChild(GameObject.Find("UI Root"), this.Scrollpicker);

            this.Values = new ScrollList[3];
            ScrollList months = new ScrollList();

            if (Localization.language != "Spanish")
                months.values = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            else if (Localization.language == "Spanish")
                months.values = new string[] { "Ene", "Feb", "Mar", "Abr", "May", "Jun", "Jul", "Ago", "Sep", "Oct", "Nov", "Dic" };

            this.Values[0] = months;
            ScrollList days = new ScrollList();
            days.values = new string[31];
            for (int i = 1; i <= 31; i++)
            {
                days.values[i - 1] = i.ToString();
            }
            this.Values[1] = days;
            ScrollList years = new ScrollList();
            years.values = new string[5];
            int currentYear = System.DateTime.Now.Year;
            for (int j = 0; j < 5; j++)
            {
                years.values[j] = (j + currentYear).ToString();
            }
            this.Values[2] = years;

            List<List<string>> toSend = new List<List<string>>();
            foreach (var group in Values)
            {
                toSend.Add(group.values.ToList());
            }

            _scrollPicker = this._instance.GetComponent<ScrollPicker>();
            _scrollPicker.LoadScrollpicker(Localization.Get(Title), toSend, this);            
            // Arguments arrive as day, month, year but are set in the month, day, year column
            // order.
            _scrollPicker.SetValue(month, 0);
            _scrollPicker.SetValue(day, 1);
            _scrollPicker.SetValue(year, 2);   
            // ValueDate comes from what the picker reports after selection, not from the
            // arguments.
            this.ValueDate = string.Format("{0}/{1}/{2}", _scrollPicker.GetValue(0), _scrollPicker.GetValue(1), _scrollPicker.GetValue(2));
        }
    }
}
