/*
 * Runs the title screen. Start caches the ninja sprite renderer, the "TapToStart" canvas group and
 * this object's audio source, then starts a coroutine that blinks the prompt on for 0.4 s and off
 * for 0.2 s. Each frame, Update steps the ninja animation and quits on Escape. A left-mouse
 * release loads GameScene unless a tutorial or leaderboard flag is set or the tutorial is open.
 * The tutorial button handlers below maintain those flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class MainMenu : MonoBehaviour {

	CanvasGroup tapCanvasGroup;

	public Sprite[] ninjaSprites;
	private SpriteRenderer ninjaSpriteRenderer;
	private int frameCount;
	private int currentIndex;
	public GameObject tutorialImage;

	bool mouseOnTutorial;
	bool mouseOnLeaderboard;

	bool disableGameStart;

	AudioSource audioSource;

	void Start () 
	{
		Application.targetFrameRate = 60;
		ninjaSpriteRenderer = GameObject.Find("ninja").transform.GetComponent<SpriteRenderer>();
		tapCanvasGroup = GameObject.Find("TapToStart").transform.GetComponent<CanvasGroup>();
		StartCoroutine(FlashText());
		audioSource = transform.GetComponent<AudioSource>();
	}

	IEnumerator FlashText(){
		while(true){
			tapCanvasGroup.alpha = 1;
			yield return new WaitForSeconds(0.4f);
			tapCanvasGroup.alpha = 0;
			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Shows a new sprite once every 10 calls, or 6 per second at the 60 fps set in Start, wrapping
	/// to the first sprite after the last. With 4 sprites the index runs 0, 1, 2, 3, 0.
	/// </summary>
	void Animate()
	{
		frameCount++;
		if(frameCount % 10 == 0)
		{
			frameCount = 0;
			ninjaSpriteRenderer.sprite = ninjaSprites[currentIndex];
			currentIndex ++;
			if(currentIndex == ninjaSprites.Length)
			{
				currentIndex = 0;
			}
		}
	}

	void Update()
	{
		if (Input.GetKey("escape"))
		{
			Application.Quit();
		}
		Animate();
		if(Input.GetMouseButtonUp(0) && !mouseOnLeaderboard && !mouseOnTutorial && !disableGameStart)
		{
			SceneManager.LoadScene("GameScene");
			audioSource.Play();
		}
	}

	public void ShowTutorial()
	{
		// Only acts while the image is hidden, so repeated presses neither replay the sound nor
		// change the flag.
		if(!tutorialImage.activeSelf)
		{
			audioSource.Play();
			tutorialImage.SetActive(true);
			disableGameStart = true;
		}
	}

	public void OnTutorialEnter()
	{
		mouseOnTutorial = true;
	}

	public void OnTutorialExit()
	{
		mouseOnTutorial = false;
	}

	public void TutorialOkPressed()
	{
		tutorialImage.SetActive(false);
		audioSource.Play();
		// The flag is cleared after a short delay so the mouse release that pressed OK is not also
		// read by Update as a tap to start.
		StartCoroutine(EnableGameStart());
	}

	IEnumerator EnableGameStart()
	{
		yield return new WaitForSeconds(0.2f);
		disableGameStart = false;
	}
}
