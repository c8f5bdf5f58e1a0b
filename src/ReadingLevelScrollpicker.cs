/*
 * Offers the levels of one reading benchmark in a picker and reloads the column when a linked
 * BenchmarkScrollpicker announces a new benchmark. FetchRemoteData requests all benchmark levels.
 * BenchmarkLevelCallback keeps the reply and may derive the benchmark from an override level id.
 * PopulateScroll then puts the rows whose benchmark_name equals KeyToUse into a name-to-id map and
 * a fresh toSend column. For a key containing "Ages", levels are sorted by their order field
 * instead of reply order. OnClick builds a new popup on every click from the current toSend.
 */
using UnityEngine;
using System.Collections;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using System.Collections.Generic;
using System.Linq;

public class ReadingLevelScrollpicker : OpenScrollpickerWithRemoteData
{
    /// <summary>
    /// Source of the benchmark key, read on each OnReadingBenchmarkChanged event.
    /// </summary>
    public BenchmarkScrollpicker Benchmark_Spicker;
    /// <summary>
    /// Localization key shown when no level is selected after a fill.
    /// </summary>
    public string DefaultText;
    UserBenchmarksLevels[] m_AvailableTypes;
    
    List<object> _levels;
	/// <summary>
	/// Benchmark name matched against each row's benchmark_name.
	/// </summary>
	public string KeyToUse = "SydaRix";
    /// <summary>
    /// benchmarkLevelsDict maps a level name of the current benchmark to its id.
    /// benchmarkLevelsIDDict maps ids to names, including rows of other benchmarks.
    /// </summary>
    Dictionary<string, string> benchmarkLevelsDict = new Dictionary<string, string>();
    Dictionary<string, string> benchmarkLevelsIDDict = new Dictionary<string, string>();
    private string overrideID = string.Empty;

    /// <summary>
    /// Subscribed only while enabled, so a disabled picker misses benchmark changes and keeps its
    /// old column.
    /// </summary>
    void OnEnable()
    {
        GameEvents.OnReadingBenchmarkChanged += KeyChanged;
    }

    void OnDisable()
    {
        GameEvents.OnReadingBenchmarkChanged -= KeyChanged;
    }

    private void KeyChanged()
    {
        // m_AvailableTypes is null until the first response, which then fills the scroll with the
        // key kept here.
        KeyToUse = Benchmark_Spicker.GetValue();
        if (m_AvailableTypes != null)
        {
            PopulateScroll();
        }
    }
    
    public override void FetchRemoteData()
    {
        GameEvents.ShowSpinner(true);

        Dictionary<string, object> postObj = new Dictionary<string, object>();
        postObj.Add(WebKeys.METHOD_NAME, WebValues.METHOD_GET_BENCHMARKS_LEVELS);
        bool isValidSend = GeniuSingleton<WebAPI>.Instance.Request(postObj, BenchmarkLevelCallback);
        
        if (isValidSend)
        {
            Debug.Log("Success going up!");
        }
        else
        {
            GameEvents.ShowSpinner(false);
            Debug.Log("no success going up! D:");
        }
    }

    /// <summary>
    /// After a token failure, a new request replaces this one and the spinner stays on until that
    /// request's callback ends.
    /// </summary>
    private IEnumerator BenchmarkLevelCallback(WWW response)
    {
        yield return response;
        if (response == null)
        {
            GameEvents.ShowSpinner(false);
            yield break;
        }
        if (GeniuSingleton<WebAPI>.Instance.CheckForTokenFailure(response.text))
        {
            Debug.Log("Signature expired, retrying search game");
            this.FetchRemoteData();
            yield break;
        }
        m_AvailableTypes = GeniusJSON.FromJSON<UserBenchmarksLevels>(response.text);

		// Used only when there is no key and there is an override id: the benchmark is taken from
		// the row with that id, and the last such row wins.
		if(string.IsNullOrEmpty(KeyToUse) && !string.IsNullOrEmpty(overrideID))
		{
			for(int i = 0; i < m_AvailableTypes.Count(); ++i)
			{
				if(m_AvailableTypes[i].id.ToString() == overrideID)
				{
					KeyToUse = m_AvailableTypes[i].benchmark_name;
				}
			}
		}

        PopulateScroll();
        GameEvents.ShowSpinner(false);
    }

    /// <summary>
    /// Rebuilds both maps and the column from the kept reply on each call.
    /// </summary>
    private void PopulateScroll()
    {
        List<string> availableGroupNames = new List<string>();
        benchmarkLevelsDict.Clear();
        benchmarkLevelsIDDict.Clear();
        if (!KeyToUse.Contains("Ages"))
        {
            foreach (var grp in m_AvailableTypes)
            {
                if (!availableGroupNames.Contains(grp.name) && grp.benchmark_name == KeyToUse)
                {
                    availableGroupNames.Add(grp.name);
                    // A repeated name keeps its first level; the sorted branch below checks the map,
                    // since it fills availableGroupNames only after sorting.
                    benchmarkLevelsDict.Add(grp.name, grp.id.ToString());
                    if (!benchmarkLevelsIDDict.ContainsKey(grp.id.ToString()))
                    {
                        benchmarkLevelsIDDict.Add(grp.id.ToString(), grp.name);
                    }
                }
                else if (!availableGroupNames.Contains(grp.name) && !benchmarkLevelsIDDict.ContainsKey(grp.id.ToString()))
                {
                    benchmarkLevelsIDDict.Add(grp.id.ToString(), grp.name);
                }
            }  
        }
        else
        {
            List<UserBenchmarksLevels> levels = new List<UserBenchmarksLevels>();
            foreach (var grp in m_AvailableTypes)
            {
                if (!benchmarkLevelsDict.ContainsKey(grp.name) && grp.benchmark_name == KeyToUse)
                {
                    levels.Add(grp);
                    benchmarkLevelsDict.Add(grp.name, grp.id.ToString());
                    if (!benchmarkLevelsIDDict.ContainsKey(grp.id.ToString()))
                    {
                        benchmarkLevelsIDDict.Add(grp.id.ToString(), grp.name);
                    }
                }
                else if (!availableGroupNames.Contains(grp.name) && !benchmarkLevelsIDDict.ContainsKey(grp.id.ToString()))
                {
                    benchmarkLevelsIDDict.Add(grp.id.ToString(), grp.name);
                }
            }

            // Sorts by the order field; for example, orders 3, 1, 2 list as 1, 2, 3. The maps keep
            // reply order.
            levels.Sort((x, y) => x.order.CompareTo(y.order));

            foreach (var grp in levels)
            {
                availableGroupNames.Add(grp.name);
            }
        }

        //reset for value change
        toSend = new List<List<string>>();


		// An unknown override id gives an empty Value0, which the null check below leaves in
		// place.
		if(!string.IsNullOrEmpty(overrideID))
		{
			this.Value0 = GetNameForID(overrideID);
		}

		 toSend.Add(availableGroupNames);
        // Only a null Value0 gets the default text.
        if (Value0 == null)
        {
            this.Value0 = Localization.Get(DefaultText);
        }
    }

    /// <summary>
    /// Builds a new popup on each click from the latest toSend, so a changed benchmark shows its
    /// current levels. Title is passed as is, not looked up.
    /// </summary>
    public override void OnClick()
    {
        this._instance = NGUITools.AddChild(this._uiRoot, this.Scrollpicker);
        _scrollPicker = this._instance.GetComponent<ScrollPicker>();
        _scrollPicker.LoadScrollpicker(Title, this.toSend, this);        
        this._instance.SetActive(true);               
    }

    /// <summary>
    /// Returns the level id for the selected name. If Value0 is null or not a listed level, such as
    /// the default text, it returns Value0 itself.
    /// </summary>
    public string GetIDValue()
    {
        if (this.benchmarkLevelsDict != null && this.Value0 != null && this.benchmarkLevelsDict.ContainsKey(this.Value0))
        {
            return this.benchmarkLevelsDict[this.Value0];
        }
        return Value0;
    }

    /// <summary>
    /// Reverse lookup from level id to name, or an empty string for an id not mapped.
    /// </summary>
    public string GetNameForID(string id)
    {
        if (this.benchmarkLevelsIDDict != null && this.benchmarkLevelsIDDict.ContainsKey(id))
        {
            return this.benchmarkLevelsIDDict[id];
        }
        return string.Empty;
    }

	/// <summary>
	/// valueId is ignored; only the label is stored.
	/// </summary>
	public void SetValue(string value, string valueId)
	{
        this.Value0 = value;
		
	}
	
	/// <summary>
	/// Read by the next callback and by each PopulateScroll, for example after a benchmark change.
	/// </summary>
	public void setOverrideID(string id)
	{
		overrideID = id;
	}
}
