/*
 * Each test runs the example as its own dotnet process, feeds it commands and checks the console
 * lines it prints. After each command it prints one state line, and any sound, open or log lines
 * written during that command's frames come before it. Run turns (seconds, amplitude) pairs into a
 * WAV file that the example's microphone reads. Field and Fields pull name=value words out of
 * state lines, and Heads takes the first word of each line. Each run starts a new process, so
 * tests share no state.
 */
using System.Diagnostics;

public class GameTests {
	// Runs the example on commands split by ';', the microphone hearing (seconds, amplitude) tones.
	static string[] Run(string commands, params (double seconds, double amplitude)[] tones)
	{
		// The assembly that holds MainMenu is the one run as the program.
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.ArgumentList.Add(typeof(MainMenu).Assembly.Location);
		if(tones.Length > 0)
		{
			// Each tone is seconds × 44100 samples of a sine that peaks at 32767 × amplitude; 0.2
			// peaks at 6553, which ReadWav turns into about 0.2.
			var pcm = tones.SelectMany(t => Enumerable.Range(0, (int)(t.seconds * 44100)).SelectMany(i => BitConverter.GetBytes((short)(32767 * t.amplitude * Math.Sin(i / 16.0))))).ToArray();
			string wav = Path.GetTempFileName();
			// The RIFF size is left at zero and there is no fmt chunk; the data chunk sits at
			// offset 12, which is where ReadWav starts looking.
			File.WriteAllBytes(wav, [.. "RIFF\0\0\0\0WAVEdata"u8, .. BitConverter.GetBytes(pcm.Length), .. pcm]);
			start.ArgumentList.Add(wav);
		}
		using var game = Process.Start(start);
		game.StandardInput.Write(commands.Replace(';', '\n'));
		// Closing input ends the game's read loop after the last command.
		game.StandardInput.Close();
		// Output is read while the test waits, so a full pipe cannot stall the game; a game still
		// running after 20 s is killed.
		var output = game.StandardOutput.ReadToEndAsync();
		if(!game.WaitForExit(20000)) game.Kill();
		return output.Result.Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Field gives the value of the first word that starts with name=, for example (5.00,0.00) for
	/// v. Fields needs a space before the name, so the first word of a line never matches.
	/// </summary>
	static string Field(string line, string name) => line.Split(' ').First(w => w.StartsWith(name + "=")).Substring(name.Length + 1);
	static string[] Fields(string[] lines, string name) => lines.Where(l => l.Contains(" " + name + "=")).Select(l => Field(l, name)).ToArray();
	static string[] Heads(string[] lines) => lines.Select(l => l.Split(' ')[0]).ToArray();

	[Fact]
	public void StartScreenStepsThroughEverySpriteAndBlinksThePrompt()
	{
		// The state lines come after 10, 23, 24, 35, 36, 40 and 50 frames of the menu's Update.
		var lines = Run("wait 10;wait 13;wait 1;wait 11;wait 1;wait 4;wait 10");
		Assert.Equal(new[] { "ninja1", "ninja2", "ninja2", "ninja3", "ninja3", "ninja4", "ninja1" }, Fields(lines, "ninja"));
		Assert.Equal(new[] { "1", "1", "0", "0", "1", "1", "1" }, Fields(lines, "tap"));
	}

	[Fact]
	public void TapStartsTheGameWithAClickButNotOverTheTutorialButton()
	{
		// A tap over the tutorial button gives no click and stays on the menu; only the second tap
		// plays the click before the GameScene line.
		var lines = Run("OnTutorialEnter;tap;OnTutorialExit;tap");
		Assert.Equal(new[] { "MainMenu", "MainMenu", "MainMenu", "sound:" }, Heads(lines).Take(4));
		Assert.StartsWith("GameScene", lines.Last());
	}

	[Fact]
	public void TutorialBlocksStartUntilAFifthOfASecondAfterOk()
	{
		var lines = Run("ShowTutorial;tap;TutorialOkPressed;wait 10;tap;tap");
		Assert.Equal(new[] { "sound:", "MainMenu", "MainMenu", "sound:", "MainMenu", "MainMenu", "MainMenu", "sound:" }, Heads(lines).Take(8));
		Assert.StartsWith("GameScene", lines.Last());
		Assert.Equal(new[] { "on", "on", "off", "off", "off" }, Fields(lines, "tutorial"));
	}

	[Fact]
	public void EscapeQuits()
	{
		// Quit is set in the escape frame, so the wait is never read and only one state line is
		// printed.
		Assert.Single(Run("esc;wait 1"));
	}

	[Fact]
	public void ButtonsOpenTheirPages()
	{
		Assert.Equal(3, Run("fb;rate;myads").Where(l => l.StartsWith("open: https://")).Distinct().Count());
	}

	[Fact]
	public void LoudnessStandsRunsAndJumpsAtThresholdsSetByTheClampedSlider()
	{
		var lines = Run("tap;wait 20;wait 20;slider 0.2;slider 5;slider 0", (0.5, 0), (2, 0.2));
		Assert.Equal(new[] { "(0.00,0.00)", "(0.00,0.00)", "(5.00,0.00)", "(0.00,0.00)" }, Fields(lines, "v").Take(4));
		Assert.StartsWith("(5.00,4.", Fields(lines, "v")[4]);
		Assert.Equal(new[] { "0.2", "1", "0.01" }, Fields(lines, "slider").TakeLast(3));
		// Without a microphone the game still runs, and the player stands.
		Assert.Contains("v=(0.00,0.00) loudness=0.0", Run("tap;PausePressed;Resume;wait 5").Last());
	}

	[Fact]
	public void RunAnimationShowsEverySpriteAndTheMicrophoneRestarts()
	{
		var lines = Run("tap;wait 10;wait 10;wait 10;wait 10;wait 10;wait 17960;Retryoo", (1, 0));
		Assert.Equal(new[] { "run1", "run2", "run3", "run4", "run1" }, Fields(lines, "sprite").Skip(1).Take(5));
		Assert.Equal(3, lines.Count(l => l == "sound: microphone"));
	}

	[Fact]
	public void EachPlatformButTheFirstScoresOnce()
	{
		// Short hops land twice on the first platform and twice on the second.
		Assert.EndsWith("gameover=on 1/1", Run("tap;slider 1;wait 420", (12, 0.25)).Last());
	}

	[Fact]
	public void GameOverShowsOnceAndKeepsTheBestUntilBeaten()
	{
		var lines = Run("tap;slider 1;wait 420;PausePressed;Retry;wait 18;wait 170", (12, 0.25));
		Assert.Equal(2, lines.Count(l => l == "sound: gameover"));
		Assert.Equal(new[] { "hidden", "hidden" }, Fields(lines, "score").Skip(2).Take(2));
		Assert.EndsWith("pause=off gameover=on 1/1", lines.First(l => l.Contains("hidden")));
		Assert.EndsWith("gameover=on 0/1", lines.Last());
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestartsTheMicrophone()
	{
		// x[2] and x[3] are both printed while paused, so the player has not moved between them.
		var lines = Run("tap;wait 20;PausePressed;wait 30;Resume;wait 20", (12, 0.2));
		var x = Fields(lines, "x");
		Assert.Equal(new[] { "off", "off", "on", "on", "off", "off" }, Fields(lines, "pause"));
		Assert.Equal(new[] { "0", "0", "hidden", "hidden", "0", "0" }, Fields(lines, "score"));
		Assert.Equal(x[2], x[3]);
		Assert.NotEqual(x[4], x[5]);
		Assert.Equal(2, lines.Count(l => l == "sound: microphone"));
	}

	[Fact]
	public void HomeAndRetryLoadTheirScenesAfterAThirdOfASecond()
	{
		var lines = Run("tap;wait 20;PausePressed;Retry;wait 16;wait 1;Home;wait 16;wait 1", (12, 0.2));
		Assert.Equal(new[] { "off", "off", "on", "on", "on", "off", "off", "off" }, Fields(lines, "pause"));
		Assert.Equal("0.00", Fields(lines, "x")[5]);
		Assert.StartsWith("MainMenu", lines.Last());
	}

	[Fact]
	public void InterstitialLoadsAtStartShowsAtGameOverAndReloadsOnClose()
	{
		// Dropping state lines, which hold '=', and sound lines leaves only ad and log output.
		var lines = Run("tap;wait 200", (12, 0.2)).Where(l => !l.Contains('=') && !l.StartsWith("sound")).ToArray();
		Assert.Equal(new[] { "Inter ready", "ads called", "interstitial shown: YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID", "Inter ready" }, lines);
	}
}
