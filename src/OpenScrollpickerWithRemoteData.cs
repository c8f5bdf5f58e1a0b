/*
 * Base for pickers whose single column comes from a server reply. Start calls the virtual
 * FetchRemoteData, the subclass callbacks fill toSend, and OnClick hands toSend to a popup built
 * on first click.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpenScrollpickerWithRemoteData : OpenScrollpicker
{
    protected List<List<string>> toSend = new List<List<string>>();
        
	void Start () 
    {
        FetchRemoteData();    
	}

    /// <summary>
    /// Only logs here; each subclass overrides it to post its own request.
    /// </summary>
    public virtual void FetchRemoteData()
    {
        Debug.Log("You need to inherit from this class, and extend this method to fetch the data");
    }

    public override void OnClick()
    {
        if (this._instance == null)
        {
            this._instance = NGUITools.AddChild(this._uiRoot, this.Scrollpicker);
            _scrollPicker = this._instance.GetComponent<ScrollPicker>();
            _scrollPicker.LoadScrollpicker(Localization.Get(Title), this.toSend, this);        
            this._instance.SetActive(true);
        }
        else
        {
            this._instance.SetActive(true);
        }
    }
}
