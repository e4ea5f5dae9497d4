/*
 * Runs the voice-controlled game scene. Start loops the default microphone into audioSource, and
 * each Update turns the loudness of the latest samples into standing, running right or jumping,
 * with thresholds set by the sensitivity slider. Touching a new object scores a point. Falling
 * below y -7 shows the game-over panel once, stores the high score and shows an interstitial ad,
 * which is reloaded whenever it closes or is not ready. The pause, resume, home and retry handlers
 * switch time scale, panels and scenes, and the microphone is restarted by Resume, Retry and every
 * 300 seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using GoogleMobileAds.Api;

public static class GPGSIds
{
	public const string leaderboard_high_score = "YOUR_LEADERBOARD_ID";
}

public class SoundSC : MonoBehaviour {
	private InterstitialAd interstitial;
	private AdRequest request;
	public float loudness;
	public AudioSource audioSource;
	private Rigidbody2D rb;
	public Sprite[] ninjaAnimation;
	public SpriteRenderer spriteRenderer;
	private int frameCount;
	private int currentIndex;

	public GameObject pausePanel;
	public GameObject gameOverPanel;
	private int currentScore;
	private int highScore;

	public Text currentScoreText;
	public Text highScoreText;
	private Text ingameScoreText;

	public float sensitivity = 100;
	Slider sensitivitySlider;

	/// <summary>
	/// Time of the last microphone start. Update restarts recording once more than 300 seconds, the
	/// clip length, have passed.
	/// </summary>
	float restartTime = -0.75f;
	/// <summary>
	/// Limits the game-over steps to the first frame the ninja is below -7.
	/// </summary>
	bool checkOnce = true;

	public AudioSource buttonAudioSource;
	public AudioClip gameOverSound;

	void Start () 
	{
		sensitivitySlider = GameObject.Find("SensitivitySlider").GetComponent<Slider>();
		ingameScoreText = GameObject.Find("InGameScoreText").GetComponent<Text>();

		highScore = PlayerPrefs.GetInt("HighScore", 0);
		spriteRenderer = transform.GetComponent<SpriteRenderer>();
		rb = transform.GetComponent<Rigidbody2D>();
		restartTime = Time.time;

		// A null device name picks the default microphone; the clip loops, lasts 300 seconds and
		// records at 44100 Hz.
		audioSource.clip = Microphone.Start(null,true,300,44100);
		// Blocks until the microphone has written a sample, so playback never starts on an empty
		// clip; with no microphone there is no clip to wait for.
		while (audioSource.clip != null && !(Microphone.GetPosition(null) > 0)){}
		audioSource.Play();

		RequestInterstitial();
	}

	void Awake () 
    {
	}

	/// <summary>
	/// Reads the 256 most recent output samples of channel 0 and returns their mean absolute value.
	/// Samples alternating 0.1 and -0.1 give 0.1.
	/// </summary>
	private float GetAveragedVolume()
	{ 
		float[] data = new float[256];
		float sum = 0;
		audioSource.GetOutputData(data,0);
		foreach(float s in data)
		{
			sum += Mathf.Abs(s);
		}
		return sum/data.Length;
	}

    void Animate()
    {
        frameCount++;
        if(frameCount % 10 == 0)
        {
            frameCount = 0;
            spriteRenderer.sprite = ninjaAnimation[currentIndex];
            currentIndex ++;
            if(currentIndex == ninjaAnimation.Length)
            {
                currentIndex = 0;
            }
        }
    }

	void Update ()
    {
		// While either panel is shown, nothing animates or moves and the microphone timer is not
		// checked.
		if(pausePanel.activeSelf || gameOverPanel.activeSelf)
		{
			return;
		}

		Animate();

		if(Time.time - restartTime > 300f)
		{
			restartTime = Time.time;
			audioSource.clip = Microphone.Start(null,true,300,44100);
			while (audioSource.clip != null && !(Microphone.GetPosition(null) > 0)){}
			audioSource.Play();
		}



		loudness = GetAveragedVolume() * sensitivity;

		// Clamping to 0.01–1 keeps the divisions below from reaching zero. The thresholds work out
		// to 3/value and 10/value, so a value of 0.5 runs above 6 and jumps at 20.
		sensitivitySlider.value = Mathf.Clamp(sensitivitySlider.value,0.01f,1f);

		
		float runThreshold = 1/sensitivitySlider.value*3;
		float jumpThreshold = 1/sensitivitySlider.value*10;

		// Between the thresholds the ninja runs at 5. At or above the jump threshold, it jumps
		// only when vertical speed is exactly 0, with upward speed loudness/3 (30 gives 10);
		// otherwise it falls through to running. Below the run threshold, horizontal speed drops
		// to 0 and vertical speed is kept.
		if(loudness > runThreshold && loudness < jumpThreshold)
		{
			rb.velocity = new Vector2(5f, rb.velocity.y);
		}
		else if(loudness >= jumpThreshold && rb.velocity.y == 0)
		{
			rb.velocity = new Vector2(5f, loudness/3);
		}
		else if(loudness > runThreshold )
		{
			rb.velocity = new Vector2(5f, rb.velocity.y);
		}
		else 
		{
			rb.velocity = new Vector2(0f, rb.velocity.y);
		}

		if(transform.localPosition.y < -7 && checkOnce)
		{
			checkOnce = false;
			gameOverPanel.SetActive(true);
			ingameScoreText.gameObject.SetActive(false);
			buttonAudioSource.PlayOneShot (gameOverSound);
			UpdateGameOverUI();
			ShowInterstitial ();

		}
	}

	/// <summary>
	/// Ignored while a panel is already open; a time scale of 0 freezes physics until Resume.
	/// </summary>
	public void PausePressed()
	{
		if(!pausePanel.activeSelf && !gameOverPanel.activeSelf)
		{
			Time.timeScale = 0f;
			ingameScoreText.gameObject.SetActive(false);
			pausePanel.SetActive(true);
		}
	}

	/// <summary>
	/// The microphone is restarted before time is unfrozen and the panel hidden.
	/// </summary>
	public void Resume()
	{
		audioSource.clip = Microphone.Start(null,true,300,44100);
		while (audioSource.clip != null && !(Microphone.GetPosition(null) > 0)){}
		audioSource.Play();
		ingameScoreText.gameObject.SetActive(true);
		Time.timeScale = 1f;
		pausePanel.SetActive(false);
	}

	public void Home()
	{
		buttonAudioSource.Play();
		Time.timeScale = 1f;
		StartCoroutine(StartAfterDelay(0));
	}

	public void Retry()
	{
		audioSource.clip = Microphone.Start(null,true,300,44100);
		while (audioSource.clip != null && !(Microphone.GetPosition(null) > 0)){}
		audioSource.Play();
		Time.timeScale = 1f;
		StartCoroutine(StartAfterDelay(1));
	}

	public void Retryoo()
	{
		audioSource.clip = Microphone.Start(null,true,300,44100);
		while (audioSource.clip != null && !(Microphone.GetPosition(null) > 0)){}
		audioSource.Play();
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, which is why Home and Retry reset the time scale to 1
	/// before starting this. Index 0 loads MainMenu and 1 reloads GameScene.
	/// </summary>
	IEnumerator StartAfterDelay(int index)
	{
		yield return new WaitForSeconds(0.3f);
		if(index == 0)
		SceneManager.LoadScene("MainMenu");
		else if(index == 1)
		SceneManager.LoadScene("GameScene");
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		// Counts each object once. It skips objects already tagged "HasCollided" and any object
		// that is the first child of its parent, then tags the object so later contacts are not
		// counted.
		if(other.gameObject.tag != "HasCollided" && other.gameObject.transform.GetSiblingIndex() != 0)
		{
			print("score");
			currentScore ++;
			ingameScoreText.text = currentScore.ToString();
			other.gameObject.tag = "HasCollided";
		}
	}

	/// <summary>
	/// The stored high score changes only when beaten, and PlayerPrefs keeps it across sessions.
	/// </summary>
	void UpdateGameOverUI()
	{
		if(currentScore > highScore)
		{
			highScore = currentScore;
			PlayerPrefs.SetInt("HighScore", highScore);
		}

		currentScoreText.text = currentScore.ToString();
		highScoreText.text = highScore.ToString();

	}

	private static void HighScoreCheck(bool result)
	{
		if(result)
			Debug.Log("score submission successful");
		else
			Debug.Log("score submission failed");
	}



	public void RequestInterstitial ()
	{
		string adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
		// Any previous ad is destroyed first, so only one interstitial is held at a time.
		if (interstitial != null) interstitial.Destroy();
		interstitial = new InterstitialAd(adUnitId);
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdClosed += HandleOnAdClosed;
		interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		interstitial.LoadAd(request);
	} 
	private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		print("Inter failed to load");
	}
	private void HandleInterstitialLoaded(object sender, System.EventArgs e)
	{
		print("Inter ready");

	}
	/// <summary>
	/// When no ad has loaded, nothing is shown this time and a new load is started for the next
	/// game over.
	/// </summary>
	public void ShowInterstitial()
	{
		print("ads called");
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
		else
		{
			print("Interstitial is not ready yet.");
			RequestInterstitial();
		}
	}
	/// <summary>
	/// Closing an ad loads the next one.
	/// </summary>
	public void HandleOnAdClosed (object sender, System.EventArgs args)
	{
		RequestInterstitial();
	}
	public void HandleOnAdLeavingApplication (object sender, System.EventArgs args)
	{
	}
}
