/*
 * Checks the score markers, the title button and the environment shake on a fresh arena per test:
 * xUnit makes a new ArenaTests for each test, and its field runs Arena.Build, which resets the
 * engine and scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests
{
	readonly Arena a = Arena.Build();

	// Markers 1 to 4, then the winner, of a player numbered from 1.
	bool[] Markers(int player) =>
		new[] { "Score1", "Score2", "Score3", "Score4", "Winner" }.Select(m => ((GameObject)typeof(GameUI).GetField("player" + player + m).GetValue(a.ui)).activeSelf).ToArray();

	[Fact]
	public void ScoreLightsOneMarkerAPoint()
	{
		Arena.Run(1);
		a.ui.PlayerScore(1, 2);
		Assert.Equal(new[] { true, true, false, false, false }, Markers(2));
		Assert.DoesNotContain(true, Markers(1));
	}

	[Fact]
	public void FourPointsShowTheWinnerZeroHidesAllAndOtherNumbersChangeNothing()
	{
		// PlayerScore counts players from 0 and Markers from 1, so index 3 is Markers(4), as in
		// the first test.
		a.ui.PlayerScore(3, 4);
		Assert.DoesNotContain(false, Markers(4));
		a.ui.PlayerScore(4, 0);
		a.ui.PlayerScore(-1, 0);
		Assert.DoesNotContain(false, Markers(4));
		a.ui.PlayerScore(3, 0);
		Assert.DoesNotContain(true, Markers(4));
	}

	[Fact]
	public void TitleButtonPlaysPressed()
	{
		a.ui.PressTitleButton();
		Assert.Equal("Pressed", a.ui.titleScreenButton.animator.played);
	}

	[Fact]
	public void ShakeMovesTheArenaWithinItsStrengthThenPutsItBack()
	{
		Arena.Run(1);
		Transform[] parts = new[] { "BG", "BG2", "Tiles" }.Select(a.environment.transform.FindChild).ToArray();
		Vector3[] start = parts.Select(t => t.localPosition).ToArray();
		float[] reach = { 0.3f, 0.6f, 1f };
		a.environment.Shake(2, 1);
		Arena.Run(2);
		for (int i = 0; i < 3; i++)
		{
			Vector3 d = parts[i].localPosition - start[i];
			Assert.True(d.magnitude > 0);
			// Each part's offset on every axis must stay within twice its reach: 0.6, 1.2 and 2
			// for BG, BG2 and Tiles.
			Assert.All(new[] { d.x, d.y, d.z }, o => Assert.InRange(o, -2 * reach[i], 2 * reach[i]));
		}
		Arena.Run(55);
		Assert.Equal(start, parts.Select(t => t.localPosition));
	}
}
