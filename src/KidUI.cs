/*
 * Shows one kid's account as a form, and sends the form to the web API to add a new kid or edit an
 * existing one. LoadKidInformation fills the inputs, grade picker and language toggles from a
 * KidData. EditKid_Button spawns a second copy of this component under the row as the edit form,
 * with the row as its original kid. Save validates the inputs and builds an add or edit request
 * depending on whether an original kid is set. EditCallback or AddCallback then raises an event
 * and destroys the form, or shows the reply's error text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using DG.Tweening;

public class KidUI : MonoBehaviour {
	/// <summary>
	/// Prefab spawned by EditKid_Button; it needs its own KidUI so it can receive the data.
	/// </summary>
	public GameObject EditKid_Prefab;
	public UIInput Username_Input, Password_Input, FirstName_Input, LastName_Input;
	public UI2DSprite Image;
	
	public GradesScrollpicker Grade_Spicker;
	public BenchmarkScrollpicker Benchmark_Spicker;
	public ReadingLevelScrollpicker English_Reading_Spicker;
	public MathScrollpicker English_Math_Spicker;
	public ELAScrollpicker English_ELA_Spicker;
	public ReadingLevelScrollpicker Spanish_Reading_Spicker;
	public MathScrollpicker Spanish_Math_Spicker;
	public ELAScrollpicker Spanish_ELA_Spicker;
	public TweenAlpha ErrorTween;
	public GameObject EditButton;
	/// <summary>
	/// Text of the last error, set just before the error tween plays.
	/// </summary>
	[HideInInspector] public string ErrorMessage;

	private KidData _data;
	/// <summary>
	/// Row this form edits; when set, Save sends an edit request, otherwise an add request with a
	/// password.
	/// </summary>
	private GameObject _kid;
	/// <summary>
	/// Class for the request; an id of -1 makes Save leave the class id out.
	/// </summary>
	public ClassData _cd;
	private bool _isEdit;
	/// <summary>
	/// Table above the one holding this row, kept so RepositionTable can lay it out later.
	/// </summary>
	private UITable outerTable;
	
	[Header("Toggles")]
	public UIToggle English_Toggle;
	public UIToggle All_Toggle;
	public UIToggle Spanish_Toogle;
	public GameObject EnglishSection;
	public GameObject SpanishSection;

	/// <summary>
	/// Each name property returns an empty string until data is loaded; FullName joins first and
	/// last name with one space.
	/// </summary>
	public string Username{ get { return _data != null ? _data.username : string.Empty; } }
	public string FirstName{ get { return _data != null ? _data.firstname : string.Empty; } }
	public string LastName{ get { return _data != null ? _data.lastname : string.Empty; } }
	public string FullName{ get { return _data != null ? _data.firstname + " " + _data.lastname : string.Empty; } }

	public void LoadKidInformation (KidData data, GameObject OriginalKid) 
	{
		_data = data;
		_kid = OriginalKid;

		// The password is locked and given a fixed value here; the edit request in Save does not
		// send a password.
		if (Password_Input != null)
		{
			Password_Input.enabled = false;
            Password_Input.value = "111111";
		}

		if (!string.IsNullOrEmpty(data.avatar))
		{
			StartCoroutine(LoadImage(data.avatar));
		}

		if (Username_Input != null)
		{
			Username_Input.value = _data.username;
		}
		if (FirstName_Input != null)
		{
			FirstName_Input.value = _data.firstname;
		}
		if (LastName_Input != null)
		{
			LastName_Input.value = _data.lastname;
		}

		if (Grade_Spicker != null && !string.IsNullOrEmpty(data.grade.name))
		{
			Grade_Spicker.setOverrideID(data.grade.id.ToString());
		}


		// Track codes map to toggles: 1 selects All, 2 English and 3 Spanish, matching the codes
		// Save sends back. Any other code leaves the toggles as they are.
		if (data != null && data.track == 1 && All_Toggle != null)
		{
			All_Toggle.Set(true, true);
			Spanish_Toogle.Set(false, true);
			English_Toggle.Set(false, true);
		}
		else if (data != null && data.track == 3 && All_Toggle != null)
		{
			All_Toggle.Set(false, true);
			Spanish_Toogle.Set(true, true);
			English_Toggle.Set(false, true);
		}
		else if (data != null && data.track == 2 && All_Toggle != null)
		{
			All_Toggle.Set(false, true);
			Spanish_Toogle.Set(false, true);
			English_Toggle.Set(true, true);
		}
		
		// Searching inactive children too finds the table even while hidden, and repositioning
		// lays the form out for the toggles just set.
		UITable grid = gameObject.GetComponentInChildren<UITable>(true);
		if (grid != null) grid.Reposition();

	
	}

	public void EditKid_Button()
	{
		// The form becomes a child of this row, 350 units below it, and gets the same data with
		// this row as its original kid, so its Save sends an edit.
		GameObject editForm = NGUITools.AddChild(this.gameObject,EditKid_Prefab);
		editForm.transform.localPosition = new Vector3(0, -350, 0);
		KidUI editFormUI = editForm.GetComponent<KidUI>();
		editFormUI.LoadKidInformation(_data, this.gameObject);
		UITable grid = NGUITools.FindInParents<UITable>(this.gameObject);
		 if (grid != null)
		 {
			grid.Reposition();
			 Debug.Log("REPOSITIONING TABLE " + grid.name);
			 // The outer table is repositioned 0.4 seconds later; Invoke finds RepositionTable by
			 // its name, so renaming that method silently stops the call.
			 outerTable = NGUITools.FindInParents<UITable>(grid.transform.parent.gameObject);
			 if (outerTable != null)
			 {
				 Invoke("RepositionTable", 0.4f);
			 }
			
		 }

		// The Edit button stays hidden until Cancel or EditCallback on the form turns it back on.
		_isEdit = true;
		EditButton.SetActive(false);
	}

	void RepositionTable()
	{
		outerTable.Reposition();
	}


	public void Edited()
	{
		GameEvents.KidEdited();
		// DestroyImmediate removes the form at once instead of at end of frame.
		DestroyImmediate(this.gameObject);
	}

	public void Cancel()
	{
		GameEvents.KidCanceled();
		DestroyImmediate(this.gameObject);
		if (_kid != null)
			_kid.GetComponent<KidUI>().EditButton.SetActive(true);
	}

	/// <summary>
	/// The spinner shows before validation, and each failed check hides it through
	/// ShowErrorMessage. Checks run as first name, last name, username, then password, and only the
	/// first empty one is reported.
	/// </summary>
	public void Save()
	{
		GameEvents.ShowSpinner(true);
		
		if (string.IsNullOrEmpty(FirstName_Input.value))
		{
			ShowErrorMessage(Localization.Get("input_needfirstname"));
			return;
		}
		
		if (string.IsNullOrEmpty(LastName_Input.value))
		{
			ShowErrorMessage(Localization.Get("input_needlastname"));
			return;
		}
		
		if (string.IsNullOrEmpty(Username_Input.value))
		{
			ShowErrorMessage(Localization.Get("input_needusername"));
			return;
		}
		
		// A password is required only when adding, when no original kid is set.
		if (string.IsNullOrEmpty(Password_Input.value) && _kid == null)
		{
			ShowErrorMessage(Localization.Get("input_needpassword"));
			return;
		}

		if (_data != null)
		{
			_data.firstname = FirstName_Input.value;
			_data.lastname = LastName_Input.value;
			_data.username = Username_Input.value;
		}


		// English gives "2", Spanish "3", and anything else, All included, "1", so the initial "0"
		// is always replaced.
		string track = "0";


		if (English_Toggle.value)
		{
			track = "2";
		}
		else if (Spanish_Toogle.value)
		{
			track = "3";
		}
		else
		{
			track = "1";
		}
		

		// A class id of -1 becomes uint.MaxValue, which keeps CLASS_ID out of the request; for
		// example, id 12 is sent as 12, while -1 sends no class.
		uint? class_id = _cd.id == -1 ? uint.MaxValue : (uint)_cd.id;
		
		string sectionName = string.Empty;
		if (_kid != null)
		{
			Dictionary<string, object> dictHolder = new Dictionary<string, object>();
			dictHolder.Add(WebKeys.METHOD_NAME, WebValues.METHOD_EDIT_KID);
			dictHolder.Add(WebKeys.USERNAME, Username_Input.value);
			dictHolder.Add(WebKeys.NAME_FIRST, FirstName_Input.value);
			dictHolder.Add(WebKeys.NAME_LAST, LastName_Input.value);
			dictHolder.Add(WebKeys.GRADE_ID, Grade_Spicker.GetValue());
			dictHolder.Add(WebKeys.LEARNING_TRACK_ID, track);
			dictHolder.Add(WebKeys.READING_BENCHMARK_ID, string.Empty);


			if (class_id != uint.MaxValue)
			{
				dictHolder.Add(WebKeys.CLASS_ID, class_id);
			}
			dictHolder.Add(WebKeys.STUDENT_ID, _data.id);
			
			// When Request returns false, the spinner is hidden here, since EditCallback will not
			// handle it.
			bool success = WebAPI.Instance.Request(dictHolder, this.EditCallback);
			if (success)
			{	
				Debug.Log("Success going up!");
			}
			else
			{
				GameEvents.ShowSpinner(false);
				Debug.Log("no success going up! D:");
			}
		}
		else
		{

			Dictionary<string, object> dictHolder = new Dictionary<string, object>();
			dictHolder.Add(WebKeys.METHOD_NAME, WebValues.METHOD_ADD_KID);
			dictHolder.Add(WebKeys.USERNAME, Username_Input.value);
			dictHolder.Add(WebKeys.PASSWORD, Password_Input.value);
			dictHolder.Add(WebKeys.NAME_FIRST, FirstName_Input.value);
			dictHolder.Add(WebKeys.NAME_LAST, LastName_Input.value);
			dictHolder.Add(WebKeys.GROUP_ID, 5);
			dictHolder.Add(WebKeys.GRADE_ID, Grade_Spicker.GetValue());
			dictHolder.Add(WebKeys.LEARNING_TRACK_ID, track);
			dictHolder.Add(WebKeys.READING_BENCHMARK_ID, string.Empty);
			
			if (class_id != uint.MaxValue)
			{
				dictHolder.Add(WebKeys.CLASS_ID, class_id);
			}
			
			bool success = WebAPI.Instance.Request(dictHolder, this.AddCallback);
			if (success)
			{	
				Debug.Log("Success going up!");
			}
			else
			{
				GameEvents.ShowSpinner(false);
				Debug.Log("no success going up! D:");
			}
		}
		
		if (!string.IsNullOrEmpty(sectionName))
		{
			ShowErrorMessage(sectionName);
			GameEvents.ShowSpinner(false);
		}

	}

	/// <summary>
	/// Shows msg through ErrorMessage and the tween, reverses the tween two seconds later and hides
	/// the spinner.
	/// </summary>
	void ShowErrorMessage(string msg)
	{
		ErrorMessage = msg;
		ErrorTween.enabled = true;
		ErrorTween.PlayForward();
		Invoke("ReverseTween", 2);
		GameEvents.ShowSpinner(false);
	}

	/// <summary>
	/// A token failure calls Save again, which resends from the current inputs. A reply containing
	/// "None" counts as success and closes the form; any other reply shows its errorMsg. Either
	/// way, the original row's Edit button comes back.
	/// </summary>
	IEnumerator EditCallback (WWW request)
	{
		yield return request;
		
		if (request == null)
		{	
			yield break;
		}

		if(WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			Save();
			yield break;
		}



		Debug.Log(request.text);
		BaseAPIData responseData = new BaseAPIData();
		
		JsonUtility.FromJsonOverwrite(request.text, responseData);
		
		if(request.text.Contains("None"))
		{
			Edited();
		}
		else
		{
			ErrorMessage = responseData.errorMsg;
			ErrorTween.enabled = true;
			ErrorTween.PlayForward();
			Invoke("ReverseTween" , 2);
		}
		GameEvents.ShowSpinner(false);
		
		if (_kid != null)
			_kid.GetComponent<KidUI>().EditButton.SetActive(true);
	}


	/// <summary>
	/// Same flow as EditCallback, but success is a reply containing "successfully", which raises
	/// KidAdded and closes the form.
	/// </summary>
	IEnumerator AddCallback(WWW request)
	{
		yield return request;
		
		if (request == null)
		{	
			yield break;
		}

		if(WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			Save ();
			yield break;
		}
		
		BaseAPIData responseData = new BaseAPIData();
		JsonUtility.FromJsonOverwrite(request.text, responseData);


		
		if(request.text.Contains("successfully"))
		{
			GameEvents.KidAdded();
			DestroyImmediate (this.gameObject);
		}
		else
		{
			ErrorMessage = responseData.errorMsg;
			ErrorTween.enabled = true;
			ErrorTween.PlayForward();
			Invoke("ReverseTween" , 2);
			GameEvents.ShowSpinner(false);
		}
	}

	void ReverseTween()
	{
		ErrorTween.PlayReverse();
	}
	
	/// <summary>
	/// Removes the original row at end of frame and this form immediately, raising KidDeleted in
	/// between.
	/// </summary>
	public void DeleteKid()
	{
		if (_kid != null)
		{
			Destroy (_kid);
		}
		GameEvents.KidDeleted();
		DestroyImmediate(gameObject);
	}
	
	/// <summary>
	/// Frees memory and unused assets before downloading the avatar. On success the whole texture
	/// becomes the sprite, pivoted at its center; on error the sprite stays as it was and the reply
	/// is logged.
	/// </summary>
	IEnumerator LoadImage (string url)
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		WWW www = new WWW(url);
		yield return www;
		if (www.isDone && www.error == null)
		{
			Texture2D avatarTexture = www.texture;
			if (Image != null)
				Image.sprite2D = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f));
		}
		else
		{
			Debug.Log("We had a problem: " + www.text + "|" + www.error);
		}
	}

	/// <summary>
	/// Called when a language toggle changes; lays out the inner table as LoadKidInformation does.
	/// </summary>
	public void ToggleChanged()
	{
		UITable grid = gameObject.GetComponentInChildren<UITable>(true);
		if (grid != null) grid.Reposition();
	}
}
