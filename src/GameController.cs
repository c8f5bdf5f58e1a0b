using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

using QuaviRex;

public enum WaspPhases {
	HORIZONTAL_MOVEMENT,
	HORIZONTAL_PINGPONG, 
	CHASE,
	FASTER_CHASE
}

public enum GameMode {
	EASY,
	NORMAL
}

public class GameController : MonoBehaviour {

	public static GameController Instance;

	[Header("Prefabs")]
	public GameObject followerBeePrefab;
	public GameObject pauseMenuPrefab;
	public GameObject particlesPrefab;
	public GameObject leaderboardPrefab;
	public GameObject waspPrefab;

	[Header("Score")]
	public int pointsPerLetterNormalMode = 100;

	public int pointsPerLetterEasyMode = 50;
	
	[Header("words")]
	public List<string> words;
	public string currentWord;

	[Header("Audio")]
	public List<AudioClip> wordsSound;
	public AudioSource audioSource;
	public AudioClip correctSFX;
	public AudioClip incorrectSFX;

	[Header("Images")]
	public List<Sprite> wordsImage;

	[Header("Slots")]
	public Transform slots;
	public Transform worldSlots;

	[Header("Lives")]
	public List<GameObject> livesSprites;

	[Header("Instructions")]
	public InstructionsController instructionsController;

	public UIController uiController;

	[Header("Canvas Overlay")]
	public Canvas canvasOverlay;

	[Header("Exiting")]
	public string mobilePrevScene = "03_Gamelist";
	public string webglPrevScene = "WebGL_Start";

	[Header("Testing")]
	public bool useTestData;
	int currentLetterIndex;

	List<GameObject> beesCollected;

	Vector3 slotStartPosition;

	AudioClip currentSound;

	Sprite currentImage;

	private CameraLimits limit;

	int lives = 3;

	int score;

	int currentLevel = 1;

	[Header("Pause")]
	public GameObject pauseButton;

	public PauseMenuController pauseController;

	[Header("Wasp")]
	public float timeToRespawnWasp = 5f;

	int pointsPerLetter = 100;

	GameMode mode;

	void Awake () {
		Instance = this;
	}

	void Start () {
		beesCollected = new List<GameObject>();

		limit = CameraUtility.GetCameraLimits(Camera.main, worldSlots.transform.position);

		MainBee.Instance.gameObject.SetActive ( true );
		MainBee.Instance.Resume ();

		ShowPause ();
		
		if ( !useTestData ) {
			words = new List<string>();
			wordsSound = new List<AudioClip>();
			wordsImage = new List<Sprite>();

			List<QuaviRex.Questions> allWords = QuaviRex.WebAPI.Instance.resourceInfo.questions;

			if ( allWords.Count == 0 )
			{
				QuaviRex.PopupHandler.Instance.DisplayError ( QuaviRex.ErrorType.Resource, "This resources has no words!" );
				return;
			}

			foreach ( var word in allWords ) {
				words.Add ( word.description );
				wordsSound.Add ( QuaviRex.WebUtils.GetSoundClipFromURL ( word.question_sound ) );
				wordsImage.Add ( QuaviRex.WebUtils.GetSpriteFromURL ( word.question_image ) );
			}
		}
		
		PickAWord ();
		
		SetupSlots();
		
		PlaceBees(2);

		AddWasps();
	}

	public void ResetGame () {
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	public void OnReplaySound () {
		audioSource.Stop ();
		audioSource.PlayOneShot(currentSound);	
	}

	public void RemoveLife () {
		lives--;
		livesSprites[lives].SetActive(false);
		if ( lives <= 0 ) {
			ShowWord (); 
		}
	}

	public void AddLife () {
		if (lives < 3) {
			livesSprites[lives].SetActive(true);
			lives++;
		}
	}

	public void ShowWord () {
		for ( int i = currentLetterIndex; i < currentWord.Length; i++ ) {
			string letter = currentWord[i].ToString ();
			GameObject bee = CreateBee(letter);
			bee.GetComponent<FollowerBee>().Collect();
		}
		MainBee.Instance.Pause();
		CancelInvoke("AddWasps");
		CancelInvoke("ReplayWordAudio");
		PlaceBeesInSlots();
		DestroyFollowers();
		HidePause();
		ReplayWordAudio();
		Invoke("GameOver", 3);
	}

	public void RespawnWasp () {
		Invoke("AddWasps", timeToRespawnWasp);
	}

	public void GameOver () {
		CancelInvoke("AddWasps");
		MainBee.Instance.Pause();
		ShowLeaderboard();
	}

	public void PickAWord () {
		if ( words.Count > 0 ) {
			int index = 0;
			currentWord = words[index];
			words.RemoveAt(index);

			currentSound = wordsSound[index];
			wordsSound.RemoveAt ( index );
			audioSource.PlayOneShot ( currentSound );

			currentImage = wordsImage[index];
			wordsImage.RemoveAt ( index );
		} else {
			GameOver ();
		}

		transform.GetChild(0).gameObject.SetActive(true);
		transform.GetChild(1).gameObject.SetActive(false);

		OnPause();
	}

	public void SetupSlots () {
		if ( slotStartPosition.magnitude == 0 )
		{
			slotStartPosition = slots.position;
		}
		else
		{
			slots.position = slotStartPosition;
		}

		Debug.Log( "pos " + slots.position);
		slots.position = slots.position + Vector3.left * 6;

		for ( int i = 0; i < currentWord.Length; i++ ) {
			slots.position = slots.position + Vector3.left * 8.9f;
		}
	}

	GameObject AddTestingBee ( string letter, Vector3 pos ) {
		GameObject newBee = Instantiate( followerBeePrefab );
		newBee.GetComponent<FollowerBee>().SetLetter ( letter );
		newBee.transform.position = pos;

		float scale = 0.7f;

		Transform body = newBee.transform.GetChild(1);
		body.localScale = new Vector3(scale, scale, scale);
		body.Rotate(-90, 0, 0);

		return newBee;
	}

	public void PlaceNextBee(){
		currentLetterIndex++;
		PlaceBees(1);
	}

	void PlaceBees ( int beesCount = 2 ){
		Debug.Log("BeeGameController.PlaceBees - currentWord: " + currentWord);

		if ( currentLetterIndex >= currentWord.Length ) {
			Debug.LogError("There are no more letters");
			return;
		}
		string goodLetter = currentWord[currentLetterIndex].ToString();
		CreateBee( goodLetter );

		Debug.Log("BeeGameController.PlaceBees - good letter: " + goodLetter);

		for ( int i = 0; i < beesCount; i++ ) {
			string randomLetter;
			int randomValue = UnityEngine.Random.Range(0, 25);
			randomLetter = char.ConvertFromUtf32(65 + randomValue).ToLower(); 

			CreateBee(randomLetter);
			Debug.Log("BeeGameController.PlaceBees - letter: " + randomLetter);
		}
	}

	GameObject CreateBee ( string letter ) {
		GameObject bee = Instantiate( followerBeePrefab );

		bee.transform.position = GetRandomPosition();

		FollowerBee followerBee = bee.GetComponent<FollowerBee>();
		bee.tag = "Follower";
		followerBee.SetLetter ( letter );
		return bee;
	}

	private Vector3 GetRandomPosition(){
		Vector3 newPosition;
		int tries = 0;
		float areaRadius = 3;
		float limitLeft = 1;
		float limitRight = 2;
		float limitTop = 2;
		float limitBottom = 1.5f;

		do
		{
			tries++;
			newPosition = new Vector3(UnityEngine.Random.Range(limit.left.x + limitLeft, limit.right.x - limitRight), UnityEngine.Random.Range(limit.down.y + limitBottom, limit.up.y - limitTop), 0);

			if ( tries >= 10 ) {
				tries = 0;
				areaRadius--;

				if (areaRadius < 0)
				{
					break;
				}
			}
		}
		while (Physics2D.OverlapCircle(newPosition, areaRadius));

		return newPosition;
	}

	public void CollideWithBee( GameObject gameObject) {

		FollowerBee followerBee = gameObject.GetComponent<FollowerBee>();

		if ( followerBee.collected ) {
			return ;
		}

		if ( currentLetterIndex >= currentWord.Length ) {
			return ;
		}

		string goodLetter = currentWord[ currentLetterIndex ].ToString();

		if ( followerBee.letter == goodLetter ) {

			audioSource.PlayOneShot ( correctSFX, 0.7f );

			followerBee.Collect();

			GameObject newParticles = Instantiate ( particlesPrefab );
			newParticles.transform.position = followerBee.transform.position;
			Destroy ( newParticles, 1 );


			if ( currentLetterIndex + 1 >= currentWord.Length ) {
				score += pointsPerLetter * currentWord.Length;
				CancelInvoke("AddWasps");
				PlaceBeesInSlots();
				DestroyFollowers();
				HidePause();
				Invoke("OnCheckGameIsComplete", 2);
			}
			else {
				PlaceNextBee();
			}
		}
		else {
			audioSource.PlayOneShot ( incorrectSFX, 0.7f );
			followerBee.FlyAway ( Camera.main.transform.position, 1 );
			RemoveLife();
			CancelInvoke("ReplayWordAudio");
			Invoke ( "ReplayWordAudio", 0.4f );
		}
	}

	void ReplayWordAudio () {
		audioSource.Stop();
		audioSource.PlayOneShot( currentSound );
	}

	public void OnCheckGameIsComplete () {
		int index = 0;

		if ( index < words.Count ) {
			currentLevel++;
			PickAWord();
			ResetScene();
			AddLife();
		}
		else {
			MainBee.Instance.speed = 0;
			
			ShowLeaderboard();

			transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	void ResetScene () {
		currentLetterIndex = 0;
		SetupSlots();
		PlaceBees(1);
		AddWasps();

		ShowPause();
	}

	void DestroyFollowers () {
		transform.GetChild(1).gameObject.SetActive(true);
		foreach ( GameObject bee in GameObject.FindGameObjectsWithTag("Follower")){
			FollowerBee follower = bee.GetComponent<FollowerBee>();
			AddParticles ( bee.transform.position );
			if ( !follower.collected ) {
				follower.RewardCompletion();
			}
		}

		foreach ( GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy")){
			Wasp wasp = enemy.GetComponent<Wasp>();
			AddParticles ( enemy.transform.position );
			Destroy(enemy.GetComponent<CircleCollider2D>());
			Destroy(enemy);
		}
	}

	void AddParticles ( Vector3 position ) {
		GameObject newParticles = Instantiate ( particlesPrefab );
		newParticles.transform.position = position;
		Destroy ( newParticles, 1 );
	}

	void PlaceBeesInSlots () {
		Vector3 slotPadding = new Vector3(.8f, .75f, 0);
		Vector3 space = new Vector3(.876f, 0, 0);

		Transform originalTail = FollowerBee.tail;

		for ( int i = currentWord.Length - 1; i >= 0; i-- ) {
			Transform slot = worldSlots.GetChild(i);

			slot.position = GetBeeSlot(currentWord.Length - i - 1);

			FollowerBee follower = FollowerBee.tail.GetComponent<FollowerBee>();

			Transform temp = follower.previousBee;

			follower.previousBee = slot;

			follower.flyAwaySpeed = 1;
			follower.Park ( slot.position, 3 );

			FollowerBee.tail = temp;
		}
	}

	Vector3 GetBeeSlot ( int index ) {
		Vector3 slotPadding = new Vector3(.8f, .75f, 0);
		Vector3 space = new Vector3(.876f, 0, 0);

		Vector3 topRight = new Vector3(limit.right.x, limit.up.y, limit.right.z);

		return topRight - slotPadding - space * index * 1;
	}

	public void OnPause(){

		MainBee.Instance.Pause ();

		pauseController.SetImage ( currentImage );

		pauseController.OnResumeCallback = () => {
			MainBee.Instance.Resume();
		};
		pauseController.gameObject.SetActive ( true );

		pauseController.GetComponentInChildren<DoozyUI.UIElement>().Show (false);
	}

	void ShowLeaderboard () {
		Canvas[] cans = FindObjectsOfType<Canvas>();
		Canvas origCanvas = cans[0];

		uiController.EndGame ( score.ToString() );
	}

	public void OnExit () {
		#if UNITY_WEBGL
		string sceneName = webglPrevScene;
		#else
		string sceneName = mobilePrevScene;
		#endif

		SceneManager.LoadScene(sceneName);
	}

	public void AddWasps () {
		switch ( mode ) {
			case GameMode.EASY : 
				return ;
		}

		Wasp[] wasps = FindObjectsOfType<Wasp>();

		int waspAmount = wasps.Length;

		switch ( currentLevel ) {
			case 1 : 
				AddWasp(WaspPhases.HORIZONTAL_MOVEMENT);
				break;
			case 2 : 
				if ( waspAmount == 0 ) {
					AddWasp(WaspPhases.HORIZONTAL_PINGPONG);
					AddWasp(WaspPhases.HORIZONTAL_PINGPONG);
				}
				break;
			case 3 : 
				AddWasp(WaspPhases.CHASE);
				break;
			default : 
				AddWasp(WaspPhases.FASTER_CHASE);
				break;
		}
	}

	void AddWasp ( WaspPhases phase ) {
		GameObject newWasp = Instantiate ( waspPrefab );
		newWasp.transform.position = GetRandomPosition();

		Wasp waspComponent = newWasp.GetComponent<Wasp>();
		waspComponent.SetPhase(phase);
	}

	public void SetEasyMode () {
		mode = GameMode.EASY;
		pointsPerLetter = pointsPerLetterEasyMode;
	}

	public void SetNormalMode () {
		mode = GameMode.NORMAL;
		pointsPerLetter = pointsPerLetterNormalMode;
	}

	void HidePause () {
		pauseButton.SetActive(false);
	}

	void ShowPause () {
		pauseButton.SetActive(true);
	}

}
