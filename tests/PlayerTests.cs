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

	[Fact]
	public void StickWalksTheGroundedPlayerAndTurnsIt()
	{
		Player p = a.player1;
		a.pad1.LeftStickX = -1;
		Arena.Run(3);
		Assert.Equal(-p.walkSpeed, p.rigidbody2D.velocity.x);
		Assert.True(p.transform.position.x < 0);
		Assert.Equal(1, p.GetComponent<Animator>().GetFloat("speed"));
		Assert.Equal(-1, (p.transform.rotation * new Vector3(1, 0, 0)).x, 3);
	}
}
