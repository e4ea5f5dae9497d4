// The start: does the engine's part, building the two scenes and running frames on typed commands.
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the objects that the scene builders below create, for Screen and the command loop; each
/// scene load replaces them.
/// </summary>
static class Program {
	static MainMenu menu;
	static SoundSC player;
	static Text score;
	static Slider slider;

	/// <summary>
	/// An inactive object is skipped by Find and by Engine.Live, so its scripts get no Update.
	/// </summary>
	static GameObject Make(string name, bool active = true) { var o = new GameObject(name); o.SetActive(active); return o; }
	/// <summary>
	/// Makes four sprites: "run" gives run1 to run4.
	/// </summary>
	static Sprite[] Sprites(string name) => Enumerable.Range(1, 4).Select(i => new Sprite { name = name + i }).ToArray();
	static string Shown(GameObject o) => o.activeSelf ? "on" : "off";

	static void Main(string[] args)
	{
		// Without a WAV path, Microphone.Start gives no clip.
		if(args.Length > 0) Microphone.input = ReadWav(args[0]);
		// The builders run after all objects are cleared, so each load starts from an empty scene.
		Engine.scenes["MainMenu"] = () => {
			Make("ninja").AddComponent<SpriteRenderer>();
			Make("TapToStart").AddComponent<CanvasGroup>();
			var o = Make("Menu");
			menu = o.AddComponent<MainMenu>();
			menu.ninjaSprites = Sprites("ninja");
			menu.tutorialImage = Make("TutorialImage", false);
			o.AddComponent<AudioSource>().clip = new AudioClip { name = "click" };
			o.AddComponent<mymenu>();
		};
		Engine.scenes["GameScene"] = () => {
			slider = Make("SensitivitySlider").AddComponent<Slider>();
			slider.value = 0.5f;
			score = Make("InGameScoreText").AddComponent<Text>();
			score.text = "0";
			var o = Make("Player");
			o.AddComponent<SpriteRenderer>();
			o.AddComponent<Rigidbody2D>();
			player = o.AddComponent<SoundSC>();
			player.audioSource = o.AddComponent<AudioSource>();
			player.ninjaAnimation = Sprites("run");
			player.pausePanel = Make("PausePanel", false);
			player.gameOverPanel = Make("GameOverPanel", false);
			player.currentScoreText = Make("CurrentScoreText").AddComponent<Text>();
			player.highScoreText = Make("HighScoreText").AddComponent<Text>();
			player.buttonAudioSource = Make("ButtonSound").AddComponent<AudioSource>();
			player.buttonAudioSource.clip = new AudioClip { name = "click" };
			player.gameOverSound = new AudioClip { name = "gameover" };
			// Platforms 12 wide with gaps of 3: a jump clears a gap, running does not.
			var row = Make("Platforms").transform;
			for(int i = 0; i < 8; i++)
			{
				var p = Make("Platform" + i);
				p.transform.SetParent(row);
				// Platform i spans x = 15i-6 to 15i+6, and its top is at -0.5 + 1/2 = 0, the
				// player's starting height.
				p.transform.localPosition = new Vector3(15 * i, -0.5f);
				p.AddComponent<BoxCollider2D>().size = new Vector2(12, 1);
			}
		};
		// LoadScene only records the scene; this first Step builds the menu and calls Awake and
		// Start before any command is read.
		SceneManager.LoadScene("MainMenu");
		Engine.Step();
		string line;
		// The loop stops at the end of input or once Application.Quit sets the flag, so commands
		// after a quitting one never run.
		while(!Application.quit && (line = Console.ReadLine()) != null)
		{
			var word = line.Split(' ');
			int frames = 1;
			// wait N runs N frames, and every other command runs one. Tap and escape last for that
			// frame only. Any other word calls the public method of that name, with no arguments,
			// on each active behaviour that has one.
			if(word[0] == "wait") frames = int.Parse(word[1]);
			else if(word[0] == "tap") Input.mouseUp = true;
			else if(word[0] == "esc") Input.key = "escape";
			else if(word[0] == "slider") slider.value = float.Parse(word[1]);
			else foreach(var b in Engine.Live<MonoBehaviour>()) b.GetType().GetMethod(word[0])?.Invoke(b, null);
			for(int i = 0; i < frames; i++) Engine.Step();
			Console.WriteLine(Screen());
		}
	}

	static string Screen()
	{
		if(Engine.scene == "MainMenu")
			return $"MainMenu ninja={GameObject.Find("ninja").GetComponent<SpriteRenderer>().sprite?.name} tap={GameObject.Find("TapToStart").GetComponent<CanvasGroup>().alpha} tutorial={Shown(menu.tutorialImage)}";
		var p = player.transform.localPosition;
		var v = player.GetComponent<Rigidbody2D>().velocity;
		return $"GameScene x={p.x:0.00} y={p.y:0.00} v=({v.x:0.00},{v.y:0.00}) loudness={player.loudness:0.0} slider={slider.value} sprite={player.spriteRenderer?.sprite?.name} score={(score.gameObject.activeSelf ? score.text : "hidden")} pause={Shown(player.pausePanel)} gameover={Shown(player.gameOverPanel)} {player.currentScoreText.text}/{player.highScoreText.text}";
	}

	// A 16-bit PCM mono WAV file's samples, scaled to -1..1.
	static float[] ReadWav(string path)
	{
		// Chunks after the 12-byte RIFF header are skipped by their size until "data". That
		// chunk's size over 2 gives the sample count, and each 16-bit value over 32768 lands in -1
		// to just under 1.
		var b = File.ReadAllBytes(path);
		int at = 12;
		while(Encoding.ASCII.GetString(b, at, 4) != "data") at += 8 + BitConverter.ToInt32(b, at + 4);
		return Enumerable.Range(0, BitConverter.ToInt32(b, at + 4) / 2).Select(i => BitConverter.ToInt16(b, at + 8 + 2 * i) / 32768f).ToArray();
	}
}
