/*
 * Player tests on the same per-test Arena, along with helpers that the Hookshot tests also call:
 * Press taps a button over two frames, Grapple holds fire until the hook latches, and Skin reads
 * the texture set on a renderer. They check walking, speed limits, jumping, grounding, the
 * teleport, the death pit, sounds and skins.
 */
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using Xunit;

// The engine stand-in is one static scene: tests run one at a time, each on a scene of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerTests
{
	readonly Arena a = Arena.Build();

	/// <summary>
	/// A tap spans two frames, one down and one up, so code that acts on a new press sees it
	/// exactly once.
	/// </summary>
	internal static void Press(InputControl button)
	{
		button.SetState(true);
		Arena.Run(1);
		button.SetState(false);
		Arena.Run(1);
	}

	// Fires at the wall with the stick at rest (the player faces right) and holds until the hook latches.
	internal static Hookshot Grapple(Arena a)
	{
		Hookshot h = a.player1.GetComponent<Hookshot>();
		Arena.Run(26);
		a.pad1.Action3.SetState(true);
		// The loop gives up after 40 frames and returns the hook even if it never latched. The
		// button stays held, so a caller must release it to retract.
		for (int i = 0; i < 40 && h.HookState != Hookshot.State.Grappled; i++)
			Arena.Run(1);
		return h;
	}

	internal static Texture Skin(SpriteRenderer sprite)
	{
		// The skin is read from the renderer's property block, not from its material.
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		sprite.GetPropertyBlock(block);
		return block.GetTexture("_MainTex");
	}

	[Fact]
	public void StickWalksTheGroundedPlayerAndTurnsIt()
	{
		Player p = a.player1;
		a.pad1.LeftStickX = -1;
		Arena.Run(3);
		Assert.Equal(-p.walkSpeed, p.rigidbody2D.velocity.x);
		Assert.True(p.transform.position.x < 0);
		Assert.Equal(1, p.GetComponent<Animator>().GetFloat("speed"));
		// Facing left shows as the local right axis mapped to x = -1, compared to 3 decimals.
		Assert.Equal(-1, (p.transform.rotation * new Vector3(1, 0, 0)).x, 3);
	}

	[Fact]
	public void AirborneSpeedIsClampedPerAxisButNotWhileRetracting()
	{
		Player p = a.player1;
		p.transform.position = new Vector3(0, 5, 0);
		Arena.Run(1);
		p.rigidbody2D.velocity = new Vector2(9, 13);
		Arena.Run(1);
		// Each axis is clamped on its own: (9, 13) becomes (walkSpeed, maxVelocityY).
		Assert.Equal(new Vector2(p.walkSpeed, p.maxVelocityY), p.rigidbody2D.velocity);
		Grapple(a);
		a.pad1.Action3.SetState(false);
		Arena.Run(1);
		p.rigidbody2D.velocity = new Vector2(9, 13);
		Arena.Run(1);
		Assert.Equal(Hookshot.State.Retracting, p.GetComponent<Hookshot>().HookState);
		// While retracting, the per-axis clamp does not apply and only the total speed of 14 is
		// checked.
		Assert.Equal(14, p.rigidbody2D.velocity.magnitude, 3);
	}

	[Fact]
	public void JumpFromTheGroundPushesThePlayerUp()
	{
		Arena.Run(1);
		Press(a.pad1.Action1);
		// One press leaves an upward speed of jumpForce times one engine step.
		Assert.Equal(a.player1.jumpForce * Engine.step, a.player1.rigidbody2D.velocity.y, 3);
	}

	[Fact]
	public void JumpFromAnIdleHookNeedsGroundButFromGrappledAlwaysHappens()
	{
		Player p = a.player1;
		p.transform.position = new Vector3(0, 5, 0);
		Arena.Run(1);
		Press(a.pad1.Action1);
		// In the air with the hook Idle, the jump does nothing.
		Assert.Equal(0, p.rigidbody2D.velocity.y);
		Hookshot h = Grapple(a);
		// A jump while grappled drops the hook back to Idle and still sends the player upward.
		Press(a.pad1.Action1);
		Assert.Equal(Hookshot.State.Idle, h.HookState);
		Assert.True(p.rigidbody2D.velocity.y > 0);
	}

	[Fact]
	public void TouchingStaticGroundFromAboveGroundsAndLeavingItUngrounds()
	{
		Player p = a.player1;
		// The ground the player stands on is kept in a private field, so it is read through
		// reflection.
		FieldInfo groundedOn = typeof(Player).GetField("_groundedOn", BindingFlags.Instance | BindingFlags.NonPublic);
		Animator animator = p.GetComponent<Animator>();
		Arena.Run(1);
		Assert.Same(a.ground, groundedOn.GetValue(p));
		Press(a.pad1.Action1);
		Arena.Run(3);
		// Three frames after the jump the contact is gone and the field is null.
		Assert.Null(groundedOn.GetValue(p));
		Assert.True(animator.GetBool("grounded")); // the linecast one unit down still reaches the ground
		Arena.Run(12);
		// Twelve frames later the player is high enough that the animator flag clears.
		Assert.False(animator.GetBool("grounded"));
	}

	[Fact]
	public void TeleportPutsThePlayerAtTheTargetLessTheOffset()
	{
		Arena.Run(1);
		a.player1.transform.position = a.teleport.transform.position;
		Arena.Run(1);
		Assert.Equal(a.teleport.target.position - (Vector3)a.teleport.offset, a.player1.transform.position);
	}

	[Fact]
	public void DeathPitKillsThePlayerAsItsOwnKiller()
	{
		Player victim = null, killer = null;
		a.player1.OnDamage += (v, k) => { victim = v; killer = k; };
		Arena.Run(1);
		a.player1.transform.position = a.pit.transform.position;
		Arena.Run(1);
		Assert.Same(a.player1, victim);
		Assert.Same(a.player1, killer);
		Assert.False(a.player1.gameObject.activeInHierarchy);
	}

	[Fact]
	public void StepsShotsTargetsAndDamagePlayTheirSounds()
	{
		Player p = a.player1;
		Arena.Run(1);
		// The walk-sound handler is called by its message name, as an animation event would call
		// it.
		p.gameObject.SendMessage("AudioPlayWalkSound");
		Grapple(a);
		p.transform.position = a.pit.transform.position;
		Arena.Run(1);
		// The step sound is one of the several entries in stepSound, so membership is checked
		// rather than an exact value.
		Assert.Contains(p.audio.played[0], p.stepSound);
		Assert.Equal(new[] { p.hookshotSound, p.hookshotTargetSound, p.damageSound }, p.audio.played.Skip(1));
	}

	[Fact]
	public void SkinGoesOnThePlayerItsHookAndItsDeadCopy()
	{
		Player p = a.player1;
		Hookshot h = Grapple(a);
		// The player's renderers are collected before the pit deactivates the player.
		var sprites = p.GetComponentsInChildren<SpriteRenderer>().Concat(h.hookshotEnd.GetComponentsInChildren<SpriteRenderer>());
		p.transform.position = a.pit.transform.position;
		Arena.Run(1);
		sprites = sprites.Concat(GameObject.Find("DeadPlayer(Clone)").GetComponentsInChildren<SpriteRenderer>()).ToArray();
		// Player, hook end and dead copy together hold four renderers.
		Assert.Equal(4, sprites.Count());
		Assert.All(sprites, s => Assert.Same(p.skin, Skin(s)));
	}
}
