/*
 * xUnit tests that drive the Hookshot through a freshly built Arena: each test sets pad buttons
 * and the stick, advances frames with Arena.Run, then inspects the hook's state, the Link objects
 * under the hook and their hinge joints, and any damage dealt. The tests cover firing, cooldown,
 * latching onto the wall, retracting, killing the other player, and layers the hook ignores.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HookshotTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from its own Arena.
	/// </summary>
	readonly Arena a = Arena.Build();

	Hookshot Hookshot => a.player1.GetComponent<Hookshot>();
	/// <summary>
	/// Links are read from the hierarchy on each access, so a count taken before a step and one
	/// taken after it differ when links are added or removed.
	/// </summary>
	Link[] Links => Hookshot.hookshot.transform.GetComponentsInChildren<Link>(); // the hook's own Link included

	// Fires left, at player 2, and holds the button for the given frames.
	void FireAtPlayer2(int frames)
	{
		// The cooldown test's first shot also comes after 26 frames (1 + 25).
		Arena.Run(26);
		// One frame of left stick is enough to turn the player: the shot direction follows facing,
		// so the hook still goes left once the stick is back at rest.
		a.pad1.LeftStickX = -1;
		a.pad1.Action3.SetState(true);
		Arena.Run(1);
		a.pad1.LeftStickX = 0;
		Arena.Run(frames);
	}

	[Fact]
	public void FireSendsTheHookFromThePlayerAddsLinksAndHingesThemOnRelease()
	{
		Hookshot h = Hookshot;
		Arena.Run(26);
		a.pad1.Action3.SetState(true);
		Arena.Run(1);
		Assert.Equal(Hookshot.State.Shooting, h.HookState);
		// On its first frame the hook end starts exactly at the player's position.
		Assert.Equal(a.player1.transform.position, h.hookshotEnd.transform.position);
		Arena.Run(5);
		a.pad1.Action3.SetState(false);
		Arena.Run(1);
		Assert.Equal(Hookshot.State.Idle, h.HookState);
		Assert.False(h.hookshotEnd.GetComponent<Hook>().hitEnabled);
		// The hook end carries a Link itself, so it is left out before the hinges of the chain
		// links are checked.
		Link[] links = Links.Where(l => l.gameObject != h.hookshotEnd).ToArray();
		Assert.True(links.Length > 3);
		Assert.All(links, l => Assert.True(l.GetComponent<HingeJoint2D>().enabled && l.GetComponent<HingeJoint2D>().connectedBody != null));
	}

	[Fact]
	public void ShotWaitsForTheCooldownGoesTheFacingWayAndStopsPastLinkCount()
	{
		Hookshot h = Hookshot;
		// With linkCount 3 the chain stops at four Link objects, three links plus the hook end,
		// and goes Idle on its own while the button is still held.
		h.linkCount = 3;
		a.pad1.LeftStickX = -1;
		Arena.Run(1);
		a.pad1.LeftStickX = 0;
		Arena.Run(25);
		a.pad1.Action3.SetState(true);
		Arena.Run(1);
		GameObject first = h.hookshotEnd;
		Assert.Equal(new Vector2(-h.hookshotSpeed, 0), h.ShootDirection);
		Arena.Run(10);
		Assert.Equal(Hookshot.State.Idle, h.HookState);
		Assert.Equal(4, Links.Length);
		a.pad1.Action3.SetState(false);
		// Pressing again during the cooldown fires nothing, so the same hook object stays.
		PlayerTests.Press(a.pad1.Action3);
		Assert.Same(first, h.hookshotEnd);
		Arena.Run(15);
		// After 15 more frames the cooldown has passed and a new hook end replaces the first.
		PlayerTests.Press(a.pad1.Action3);
		Assert.NotSame(first, h.hookshotEnd);
	}

	[Fact]
	public void HookLatchesOnTheWallAndHangsThePlayerOnTheNearestLink()
	{
		Hookshot h = PlayerTests.Grapple(a);
		HingeJoint2D hookHinge = h.hookshotEnd.GetComponent<HingeJoint2D>(), joint = a.player1.GetComponent<HingeJoint2D>();
		Assert.Equal(Hookshot.State.Grappled, h.HookState);
		Assert.True(hookHinge.enabled);
		Assert.True(hookHinge.connectedAnchor.x > a.wall.transform.position.x - 1);
		Assert.True(joint.enabled);
		// The player hinges to the link with the highest index; for example, five Link objects put
		// it on Link_4.
		Assert.Equal("Link_" + (Links.Length - 1), joint.connectedBody.gameObject.name);
		Assert.Equal((Vector2)joint.connectedBody.GetComponent<Link>().Anchor1.localPosition, joint.connectedAnchor);
	}

	[Fact]
	public void ReleasingTheGrappledHookRetractsItLinkByLinkThenIdles()
	{
		Hookshot h = PlayerTests.Grapple(a);
		HingeJoint2D joint = a.player1.GetComponent<HingeJoint2D>();
		int count = Links.Length;
		a.pad1.Action3.SetState(false);
		Arena.Run(2);
		Assert.Equal(Hookshot.State.Retracting, h.HookState);
		// Every 2 frames of retracting remove one link and move the player's hinge to the next one
		// down; for example, count 6 leaves 5 objects and the player on Link_4.
		Assert.Equal(count - 1, Links.Length);
		Assert.Equal("Link_" + (count - 2), joint.connectedBody.gameObject.name);
		Arena.Run(count);
		Assert.Equal(Hookshot.State.Idle, h.HookState);
		Assert.Empty(Links);
		Assert.False(joint.enabled);
	}

	[Fact]
	public void HookKillsTheOtherPlayerForTheShooter()
	{
		Player victim = null, killer = null;
		a.player2.OnDamage += (v, k) => { victim = v; killer = k; };
		Vector3 at = a.player2.transform.position;
		FireAtPlayer2(15);
		Assert.Same(a.player2, victim);
		Assert.Same(a.player1, killer);
		Assert.False(a.player2.gameObject.activeInHierarchy);
		// The dead copy appears where player 2 stood before the shot, and its bodies are already
		// moving.
		GameObject dead = GameObject.Find("DeadPlayer(Clone)");
		Assert.Equal(at, dead.transform.position);
		Assert.All(dead.GetComponentsInChildren<Rigidbody2D>(), rb => Assert.True(rb.velocity.magnitude > 0));
	}

	[Fact]
	public void StoppedHookLatchesButNeitherGrapplesNorHurts()
	{
		Hookshot h = Hookshot;
		Arena.Run(26);
		PlayerTests.Press(a.pad1.Action3);
		// The hook is moved by hand after the button is released, so it reaches the wall without
		// being in the Shooting state.
		h.hookshotEnd.transform.position = a.wall.transform.position;
		Arena.Run(1);
		Assert.True(h.hookshotEnd.GetComponent<HingeJoint2D>().enabled);
		Assert.Equal(Hookshot.State.Idle, h.HookState);
		h.hookshotEnd.transform.position = a.player2.transform.position;
		Arena.Run(1);
		Assert.True(a.player2.gameObject.activeInHierarchy);
	}

	[Fact]
	public void PlayerOnAnIgnoredLayerIsNotHurt()
	{
		// Sets the bit for player 2's layer in the mask; for example, layer 8 adds 256.
		Hookshot.ignoreLayers.value |= 1 << a.player2.gameObject.layer;
		FireAtPlayer2(15);
		Assert.True(a.player2.gameObject.activeInHierarchy);
	}
}
