/*
 * Graphics bank window. Search, ShowAll and a closed category picker each send the same web
 * request with a different keyword and category. ResultCallback parses the JSON list and shows
 * page 0. ShowPage rebuilds the grid with up to ResultsPerPage result tiles and toggles the
 * arrows. The static ImagesCache maps image URLs to sprites and is shared with the tiles and the
 * detail view. It is cleared on each page. Confirming any image destroys the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SybeNex.Net;
using SybeNex.Utility;
using SybeNex.Models;

public class GraphicsBank : MonoBehaviour
{
	// Images
	public static Dictionary<string, Sprite> ImagesCache;

	public UIInput SearchInput;
	public CategoryScrollpicker CatScrollpicker;
	public UIGrid ResultsGrid;
	public GameObject ResultPrefab;
	public GameObject Results;

	public GameObject LeftArrow;
	public GameObject RightArrow;

	public int ResultsPerPage;

	public GameObject Spinner;
	public GameObject NoResults;

	/// <summary>
	/// Stays null until the first successful response; PageInformation, NextPage and PrevPage test
	/// for that.
	/// </summary>
	private List<GraphicsBankData> graphicsBankResults;
	/// <summary>
	/// Zero-based index; PageInformation shows it plus one.
	/// </summary>
	private int _currentPage;

	public string PageInformation
	{
		get
		{
			if(graphicsBankResults!=null)
			{
				// The page count is (Count - 1) / ResultsPerPage + 1, so 12 results at 6 per page
				// shows "1/2", 13 shows "1/3" and none shows "1/1".
				return string.Format("{0}/{1}", _currentPage+1, ((graphicsBankResults.Count - 1) / ResultsPerPage)+1);
			}
			return string.Empty;
		}
	}

	private void OnEnable()
	{
		// Created once and then shared by every instance, because the field is static.
		if(ImagesCache==null)
			ImagesCache = new Dictionary<string, Sprite> ();
		Results.SetActive (false);
		// Each subscription here is removed in OnDisable, so a disabled window no longer reacts.
		GraphicsBankEvents.OnImageConfirmed += Hide;
		// Closing the category scroll picker starts a category search.
		GameEvents.OnScrollpickerClosed += CategorySelected;
		NoResults.SetActive (false);
	}

	private void OnDisable()
	{
		GraphicsBankEvents.OnImageConfirmed -= Hide;
		GameEvents.OnScrollpickerClosed -= CategorySelected;
	}

	private void CategorySelected()
	{
		//update spinner
		Results.SetActive (false);
		Spinner.SetActive (true);
		NoResults.SetActive (false);

		//perform search
		Dictionary<string, object> requestData = new Dictionary<string, object>();
		requestData.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEARCH_GRAPHICS_BANK);
		requestData.Add(WebKeys.APP_NAME, Globals.GetAppName());
		requestData.Add(WebKeys.SEARCH_KEYWORD, string.Empty);
		// A category search sends an empty keyword, Search sends the typed keyword with an empty
		// category, and ShowAll leaves both empty.
		requestData.Add(WebKeys.CATEGORY_ID, CatScrollpicker.GetValue());
		// The response arrives in ResultCallback.
		var result = WebAPI.Instance.Request(requestData, ResultCallback);


	}



	public void Search()
	{
		Results.SetActive (false);
		Spinner.SetActive (true);
		NoResults.SetActive (false);

		//perform search
		Dictionary<string, object> requestData = new Dictionary<string, object>();
		requestData.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEARCH_GRAPHICS_BANK);
		requestData.Add(WebKeys.APP_NAME, Globals.GetAppName());
		requestData.Add(WebKeys.SEARCH_KEYWORD, SearchInput.value);
		requestData.Add(WebKeys.CATEGORY_ID, string.Empty);
		var result = WebAPI.Instance.Request(requestData, ResultCallback);
	}
	
	public void View()
	{ 
		GraphicsBankEvents.ViewSelectedItem();
	}

	public void ShowAll()
	{
		Results.SetActive (false);
		Spinner.SetActive (true);
		NoResults.SetActive (false);

		//perform search
		Dictionary<string, object> requestData = new Dictionary<string, object>();
		requestData.Add(WebKeys.METHOD_NAME, WebValues.METHOD_SEARCH_GRAPHICS_BANK);
		requestData.Add(WebKeys.APP_NAME, Globals.GetAppName());
		requestData.Add(WebKeys.SEARCH_KEYWORD, string.Empty);
		requestData.Add(WebKeys.CATEGORY_ID ,string.Empty);
		var result = WebAPI.Instance.Request(requestData, ResultCallback);
	}

	IEnumerator ResultCallback(WWW request)
	{
		// Waits until the WWW request has finished before reading it.
		yield return request;
		if (request==null)
		{

			yield break;
		}
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
		// On a token failure the retry goes through ShowAll, so it carries no keyword or category.
		if(WebAPI.Instance.CheckForTokenFailure(request.text))
		{
			Debug.Log("Signature expired, retrying search game");
			ShowAll();
			yield break;
		}
		
		// On a request error the spinner hides and the no-results notice shows.
		if(request.error == null)
		{
			// The response body is read into a GraphicsBankListData, and its Graphics list becomes
			// the paged set.
			GraphicsBankListData data = JsonUtility.FromJson<GraphicsBankListData>(request.text);
			graphicsBankResults = data.Graphics;
			Results.SetActive(true);

			ShowPage(0);
			_currentPage = 0;
			Spinner.SetActive (false);
		}
		else
		{
			Spinner.SetActive (false);
			NoResults.SetActive (true);
		}
	}

	private void ShowPage(int pageNumber)
	{
		// The left arrow is hidden on the first page.
		if(pageNumber==0)
		{
			LeftArrow.SetActive(false);
		}
		else
		{
			LeftArrow.SetActive(true);
		}

		// Right arrow hides once pageNumber reaches (Count - 1) / ResultsPerPage, the last page, e.g.
		// page 1 of 12 results at 6 per page.
		if(pageNumber>=((graphicsBankResults.Count - 1) / ResultsPerPage))
		{
			RightArrow.SetActive(false);
		}
		else
		{
			RightArrow.SetActive(true);
		}

		// Old tiles are destroyed and the cache is emptied before the new page is built. Tiles
		// that download their image afterwards refill the cache.
		NGUITools.DestroyChildren(ResultsGrid.transform);
		ImagesCache.Clear();
		// An out-of-range page leaves the grid empty.
		if(pageNumber<0 || pageNumber >= ((graphicsBankResults.Count - 1) / ResultsPerPage)+1)
			return;
		for(int i=0;i<ResultsPerPage;i++)
		{
			// Guards the last, partial page: 13 results at 6 per page put only index 12 on page 2.
			if((pageNumber*ResultsPerPage) + i<graphicsBankResults.Count)
			{
				int index = (pageNumber*ResultsPerPage) + i;
				NGUITools.AddChild(ResultsGrid.gameObject, ResultPrefab).GetComponent<GraphicsBankResult>().Config(graphicsBankResults[index]);
			}
		}

		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
		// Lays out the newly added tiles in the grid.
		ResultsGrid.Reposition();
	}

	public void NextPage()
	{
		_currentPage ++;
		if(graphicsBankResults!=null)
		{
			// Clamps to the same upper bound ShowPage accepts, so the last reachable page index is
			// (Count - 1) / ResultsPerPage.
			if(_currentPage>=((graphicsBankResults.Count - 1)/ResultsPerPage)+1)
			{
				// Undoes the increment when it would pass the last page, so the current page is
				// shown again.
				_currentPage--;
			}
		}
		ShowPage(_currentPage);
	}

	public void PrevPage()
	{
		_currentPage --;
		if(graphicsBankResults!=null)
		{
			if(_currentPage<0)
			{
				// Clamps at the first page.
				_currentPage = 0;
			}
		}
		ShowPage(_currentPage);
	}

	/// <summary>
	/// The unused Sprite parameter gives the method the Action&lt;Sprite&gt; shape needed to
	/// subscribe to OnImageConfirmed.
	/// </summary>
	public void Hide(Sprite img = null)
	{
		Destroy(gameObject);
	}


}
