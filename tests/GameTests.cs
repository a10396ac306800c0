// A test for each job, through the example's scene and frames. One class, so they run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	readonly StringWriter output = new();

	/// <summary>
	/// Output is captured before Load so the stub's log lines can be counted. Clearing it
	/// afterwards means each test counts only lines printed after the scene is loaded.
	/// </summary>
	public GameTests()
	{
		Console.SetOut(output);
		MatchGame.Load();
		output.GetStringBuilder().Clear();
	}

	static cardSelection Game => UnityEngine.Object.FindObjectOfType<cardSelection>();
	static GameObject[] Cards() => GameObject.FindGameObjectsWithTag("Cards");
	/// <summary>
	/// Single throws unless exactly one Renderer sits under the card's parent, so this also checks
	/// that each card has one shadow beside it.
	/// </summary>
	static Renderer Shadow(GameObject card) => (Renderer)card.transform.parent.gameObject.GetComponentsInChildren(typeof(Renderer)).Single();
	/// <summary>
	/// The stub camera turns screen (x, y) into table (x, 0, y), so passing a card's world x and z
	/// clicks on that card.
	/// </summary>
	static void Click(GameObject card) => MatchGame.Do($"click {card.transform.position.x} {card.transform.position.z}");
	int Count(string seen) => output.ToString().Split('\n').Count(line => line.Contains(seen));

	[Fact]
	public void DealsTenPairsOnTheGridAndRemovesTheTemplates()
	{
		MatchGame.Do("wait 0.25");
		GameObject[] cards = Cards();
		// The grid has four columns 1 apart and five rows 1.1 apart: 20 slots for 20 cards.
		var grid = from x in new[] { -1.5f, -0.5f, 0.5f, 1.5f } from z in new[] { 0, -1.1f, -2.2f, -3.3f, -4.4f } select (x, z);
		Assert.Equal(grid.Order(), cards.Select(c => (c.transform.position.x, c.transform.position.z)).Order());
		// Ten names, each worn by exactly two cards, means ten pairs. The "(Clone)" suffix shows
		// they are copies, not the templates.
		Assert.Equal(10, cards.GroupBy(c => c.name).Count(g => g.Count() == 2 && g.Key.EndsWith("(Clone)")));
		Assert.Equal(20, cards.Select(c => c.transform.parent).Distinct().Count());
		Assert.All(cards, c => Assert.Equal(c.transform.position - new Vector3(0, 0.05f, 0), Shadow(c).transform.position));
	}

	[Fact]
	public void PreviewShowsEveryCardOnceThenLeavesIt()
	{
		MatchGame.Do("wait 1");
		Assert.Equal(0, Count("plays reveal"));
		MatchGame.Do("wait 0.5");
		Assert.Equal(20, Count("plays reveal"));
		Assert.All(Cards(), c => Assert.False(Shadow(c).enabled));
		MatchGame.Do("wait 3");
		Assert.Equal(20, Count("plays hide"));
		Assert.All(Cards(), c => Assert.True(Shadow(c).enabled && c.GetComponent<cardReveal>() == null));
	}

	[Fact]
	public void SetUpFitsTheScreen()
	{
		MatchGame.Do("wait 0.05");
		// The expected values are fixed numbers; for example, 480 / 1.7 gives about 282.35 for the
		// lose picture's inset.
		Assert.Equal(new Vector3(3.6f, 6, 7.49837f), Game.bgPlane.transform.localScale);
		Assert.Equal((480 / 1.7f, 800 / 1.7f), (Game.loseGUI.pixelInset.x, Game.loseGUI.pixelInset.y));
		Assert.Equal((480 / 1.17f, 480 / 3.5f, 800 / 1.09f), (Game.scoreGUI.pixelOffset.x, Game.timeGUI.pixelOffset.x, Game.timeGUI.pixelOffset.y));
		Assert.Equal((0.8901f, 0.4941f), (Game.scoreGUI.material.color.r, Game.timeGUI.material.color.r));
		Assert.True(Game.bgMusic.isPlaying);
		// After a reload with a 320-pixel width, the offsets and colour are expected to stay at
		// their defaults.
		MatchGame.Load();
		Screen.width = 320;
		MatchGame.Do("wait 0.05");
		Assert.Equal(default, Game.scoreGUI.pixelOffset);
		Assert.Equal(default, Game.timeGUI.material.color);
	}

	[Fact]
	public void CountdownShowsWholeSecondsLeft()
	{
		// 752 frames of 0.05 s take 37.6 s off the 100-second total, leaving 62.4, which is shown
		// as "62".
		MatchGame.Do("wait 37.6");
		Assert.Equal("62", Game.timeGUI.text);
	}

	[Fact]
	public void PairsAreRemovedAndScoredAndOtherPicksFlipBack()
	{
		MatchGame.Do("wait 4");
		output.GetStringBuilder().Clear();
		var faces = Cards().GroupBy(c => c.name).ToArray();
		GameObject a = faces[0].First(), b = faces[0].Last(), other = faces[1].First();
		// Nothing has a collider within half a slot of (9, 9), so this click should select
		// nothing.
		MatchGame.Do("click 9 9");
		Assert.Null(Game.matchOne);
		Click(a);
		Click(other);
		MatchGame.Do("wait 2");
		Assert.Equal(2, Count("plays hide"));
		Assert.True(Shadow(a).enabled && Shadow(other).enabled);
		Assert.Null(Game.matchOne);
		Click(a);
		// A second click on the same card is expected to keep it as the only pick.
		Click(a);
		MatchGame.Do("wait 1");
		Assert.Same(a, Game.matchOne);
		// The score is expected to gain the whole seconds left at the moment of the match.
		int secondsLeft = int.Parse(Game.timeGUI.text);
		Click(b);
		MatchGame.Do("wait 2");
		Assert.False(a || b);
		Assert.Equal((18, secondsLeft), (Game.cardsLeft, Game.score));
		// Two poofs are made, one per removed card, but the sound and the score text appear only
		// once.
		Assert.Equal((2, 1, 1), (Count("particlePoof(Clone) made"), Count("matchSound starts"), Count("scoreGUI reads " + secondsLeft)));
	}

	void Win()
	{
		MatchGame.Do("wait 4");
		foreach (var face in Cards().GroupBy(c => c.name).ToArray())
		{
			Click(face.First());
			Click(face.Last());
			MatchGame.Do("wait 2");
		}
	}

	[Fact]
	public void LastPairWinsAndStopsTheClock()
	{
		Win();
		Assert.True(Game.winGUI.gameObject.activeSelf && Game.winMusic.isPlaying && Game.scrollAnimation.activeSelf);
		Assert.False(Game.bgMusic.isPlaying);
		string shown = Game.timeGUI.text;
		MatchGame.Do("wait 2");
		// With timeScale at 0, level time stops, so the clock text should not change.
		Assert.Equal((0f, shown), (Time.timeScale, Game.timeGUI.text));
	}

	[Fact]
	public void TimeRunningOutLoses()
	{
		// 98.9 s is just before the 100-second limit and 100.1 s is just after it.
		MatchGame.Do("wait 98.9");
		Assert.False(Game.loseGUI.gameObject.activeSelf);
		MatchGame.Do("wait 1.2");
		Assert.True(Game.loseGUI.gameObject.activeSelf && Game.loseMusic.isPlaying && Game.scrollAnimation.activeSelf);
		Assert.Equal(0, Time.timeScale);
		// With flips of 1 s, the clock passes zero while a wrong pick is compared.
		MatchGame.Load();
		MatchGame.Do("wait 98.9");
		var faces = Cards().GroupBy(c => c.name).ToArray();
		// Making flips last 1 s stretches the comparison of a wrong pick across the moment the
		// clock reaches zero.
		foreach (var card in Cards()) card.animation.clip.length = 1;
		Click(faces[0].First());
		Click(faces[1].First());
		MatchGame.Do("wait 3");
		Assert.True(Game.loseGUI.gameObject.activeSelf && Game.scrollAnimation.activeSelf);
	}

	[Fact]
	public void ClickOnTheScrollPlaysAgain()
	{
		MatchGame.Do("wait 100");
		// (0, -2.2) is where the scroll stands on the table.
		MatchGame.Do("click 0 -2.2");
		MatchGame.Do("wait 1.05");
		Assert.Equal(1, Count("level __Match Game loaded"));
		Assert.Equal((20, 0, 100, 1f), (Cards().Length, Game.score, Game.timeTotal, Time.timeScale));
		Assert.Equal("99", Game.timeGUI.text);
	}

	[Fact]
	public void IdleGameQuitsAfter480sEvenOnceOver()
	{
		// Level time is frozen once the game is over, but real time keeps running, so the quit
		// comes near 480 s of real time.
		MatchGame.Do("wait 479.5");
		Assert.True(Application.isPlaying && Time.timeScale == 0);
		MatchGame.Do("wait 1");
		Assert.Equal((false, 1), (Application.isPlaying, Count("app quit")));
	}

	[Fact]
	public void PhoneKeysQuitOnPhonesOnly()
	{
		foreach (var platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer, RuntimePlatform.LinuxPlayer })
			foreach (var key in new[] { "Home", "Escape", "Menu" })
			{
				// Each platform and key pair starts from a freshly loaded level.
				MatchGame.Load(platform);
				MatchGame.Do("key " + key);
				Assert.Equal(platform == RuntimePlatform.LinuxPlayer, Application.isPlaying);
			}
	}
}
