// The start: the host's part. Arena.Build lays out the game's scene as its scene file and project settings
// would hold it; Main plays it with stand-in gamepads and prints a line a step.
using System;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// pad1 and pad2 are added to InputManager.Devices in that order by Build.
/// </summary>
public class Arena
{
	public Player player1, player2;
	public InputDevice pad1 = new InputDevice(), pad2 = new InputDevice();
	public GameObject ground, wall;
	public Teleport teleport;
	public DeathPit pit;
	public EnvironmentBot environment;
	public GameUI ui;

	/// <summary>
	/// Resets the engine first, so each call, one per test, starts from an empty scene at time 0
	/// instead of adding a second arena beside the first.
	/// </summary>
	public static Arena Build()
	{
		Engine.Reset();
		// Reset restores only Unity's built-in names, so these follow it; they match the layers
		// below: Debris 8 in the ignore mask, players 9 and 10, links 11, wall 13.
		LayerMask.names[8] = "Debris";
		LayerMask.names[9] = "Player1";
		LayerMask.names[10] = "Player2";
		LayerMask.names[11] = "Hookshot";
		LayerMask.names[13] = "Hookable";
		Arena a = new Arena();
		// The device list is static and Reset leaves it alone, so it is cleared here.
		InputManager.Devices.Clear();
		InputManager.Devices.Add(a.pad1);
		InputManager.Devices.Add(a.pad2);

		// Prefabs stay inactive: only their copies run.
		Hook hook = Link("Hook").AddComponent<Hook>();
		// The hook and both links come from Link: a 0.3 box on layer 11 with two anchors, a joint,
		// a body and a sprite.
		GameObject link1 = Link("Link1"), link2 = Link("Link2"), dead = new GameObject("DeadPlayer");
		for (int i = 0; i < 2; i++)
		{
			// Piece0 sits at local y 0.5, Piece1 at -0.5.
			GameObject piece = Child(dead, "Piece" + i, 0, 0.5f - i).gameObject;
			piece.AddComponent<Rigidbody2D>();
			piece.AddComponent<SpriteRenderer>();
		}
		// Instantiate activates a copy's root whatever the original's state, so this template is
		// never stepped but its copies are.
		dead.SetActive(false);

		// Spans x -30 to 15 and y -1.6 to -0.4, so a 1-high player at y 0, bottom at -0.5,
		// overlaps it by 0.1 from the first frame.
		a.ground = Body("Ground", -7.5f, -1, 45, 1.2f);
		a.ground.isStatic = true;
		a.wall = Body("Wall", 9, 0, 1, 40);
		a.wall.layer = 13;
		a.wall.isStatic = true;
		a.player1 = MakePlayer(0, 0, hook, link1, link2, dead);
		a.player2 = MakePlayer(1, -4, hook, link1, link2, dead);

		// A trigger strip from x -8.5 to -7.5; the death pit's strip is -24.5 to -23.5, both left
		// of the players.
		a.teleport = Body("Teleport", -8, 0, 1, 40).AddComponent<Teleport>();
		a.teleport.collider2D.isTrigger = true;
		a.teleport.target = new GameObject("TeleportTarget").transform;
		a.teleport.target.position = new Vector3(-20, 0, 0);
		a.teleport.offset = new Vector2(0, -0.5f);
		a.pit = Body("DeathPit", -24, 0, 1, 40).AddComponent<DeathPit>();
		a.pit.collider2D.isTrigger = true;

		GameObject environment = new GameObject("Environment");
		Child(environment, "BG", 0, 2);
		Child(environment, "BG2", 0, 1);
		Child(environment, "Tiles", 0, -1);
		a.environment = environment.AddComponent<EnvironmentBot>();

		GameObject ui = new GameObject("GameUI");
		a.ui = ui.AddComponent<GameUI>();
		// Each public GameObject field of GameUI gets an inactive child of its name, so markers
		// start hidden and their activeSelf can be read back.
		foreach (var field in typeof(GameUI).GetFields().Where(f => f.FieldType == typeof(GameObject)))
		{
			GameObject marker = Child(ui, field.Name, 0, 0).gameObject;
			marker.SetActive(false);
			field.SetValue(a.ui, marker);
		}
		GameObject button = Child(ui, "TitleButton", 0, 0).gameObject;
		button.AddComponent<Animator>();
		a.ui.titleScreenButton = button.AddComponent<Button>();
		return a;
	}

	static GameObject Body(string name, float x, float y, float width, float height)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<Collider2D>().size = new Vector2(width, height);
		return go;
	}

	/// <summary>
	/// The parent goes first: its setter keeps the world position, so the other order would turn
	/// the offset into a world position.
	/// </summary>
	static Transform Child(GameObject parent, string name, float x, float y)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent.transform;
		t.localPosition = new Vector3(x, y, 0);
		return t;
	}

	/// <summary>A chain link: one sprite wide, its anchors 0.1 out along x.</summary>
	static GameObject Link(string name)
	{
		GameObject go = Body(name, 0, 0, 0.3f, 0.3f);
		go.layer = 11;
		Link link = go.AddComponent<Link>();
		link.Anchor1 = Child(go, "Anchor1", 0.1f, 0.05f);
		link.Anchor2 = Child(go, "Anchor2", 0.1f, -0.05f);
		go.AddComponent<HingeJoint2D>();
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<SpriteRenderer>().bounds = new Bounds { size = new Vector3(1, 1, 0) };
		go.SetActive(false);
		return go;
	}

	static Player MakePlayer(int index, float x, Hook hook, GameObject link1, GameObject link2, GameObject dead)
	{
		GameObject go = Body("Player" + (index + 1), x, 0, 1, 1);
		// 9 for index 0 and 10 for index 1, the Player1 and Player2 layers.
		go.layer = 9 + index;
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		Child(go, "Sprite", 0, 0).gameObject.AddComponent<SpriteRenderer>();
		Hookshot hookshot = go.AddComponent<Hookshot>();
		hookshot.linkCount = 40;
		hookshot.hookPrefab = hook;
		hookshot.linkPrefab1 = link1;
		hookshot.linkPrefab2 = link2;
		// 256, the bit of the Debris layer 8.
		hookshot.ignoreLayers.value = 1 << 8;
		Player player = go.AddComponent<Player>();
		player.player = index;
		player.deadPrefab = dead;
		player.walkSpeed = 5;
		player.skin = new Texture2D { name = "skin" + (index + 1) };
		player.stepSound = new[] { new AudioClip { name = "step1" }, new AudioClip { name = "step2" } };
		player.hookshotSound = new AudioClip { name = "hookshot" };
		player.hookshotTargetSound = new AudioClip { name = "target" };
		player.damageSound = new AudioClip { name = "damage" };
		return player;
	}

	/// <summary>
	/// Each Step is 0.02 s, so Run(50) is one second.
	/// </summary>
	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			Engine.Step();
	}

	static void Show(string step, string result) { Console.WriteLine("== {0}: {1}", step, result); }

	public static void Main()
	{
		Arena a = Build();
		Player p = a.player1;
		Hookshot hookshot = p.GetComponent<Hookshot>();
		Animator animator = p.GetComponent<Animator>();
		bool killed = false;
		// Shared by both players; killed lets later waits end early, and only damage by the other
		// player scores and shakes.
		Player.PlayerDamagedDelegate scored = (victim, killer) =>
		{
			killed = true;
			// Reads the victim's last played clip, so one must have been played by now.
			Show("damage", "player " + (victim.player + 1) + " by player " + (killer.player + 1) + ", sound " + victim.audio.played.Last().name);
			if (killer != victim)
			{
				a.ui.PlayerScore(killer.player, 1);
				a.environment.Shake();
			}
		};
		p.OnDamage += scored;
		a.player2.OnDamage += scored;
		Run(26); // the hookshot's cooldown counts from time 0

		a.pad1.LeftStickX = 1;
		Run(10);
		a.pad1.LeftStickX = 0;
		Show("walk", "x " + p.transform.position.x.ToString("F2") + ", velocity " + p.rigidbody2D.velocity + ", speed " + animator.GetFloat("speed") + ", grounded " + animator.GetBool("grounded"));
		p.gameObject.SendMessage("AudioPlayWalkSound"); // the walk clip's animation event
		Show("step sound", p.audio.played.Last().name);
		Run(1);

		a.pad1.Action3.SetState(true); // stick at rest: the facing way, right, at the wall
		Run(1);
		Show("fire", hookshot.HookState + ", hook at " + hookshot.hookshotEnd.transform.position + ", direction " + hookshot.ShootDirection + ", sound " + p.audio.played.Last().name);
		while (hookshot.HookState == Hookshot.State.Shooting)
			Run(1);
		HingeJoint2D joint = p.GetComponent<HingeJoint2D>();
		Show("grapple", hookshot.HookState + ", hook latched at " + hookshot.hookshotEnd.GetComponent<HingeJoint2D>().connectedAnchor + ", player hung on " + joint.connectedBody.gameObject.name + ", sound " + p.audio.played.Last().name);
		a.pad1.Action3.SetState(false);
		Run(1);
		Show("release", hookshot.HookState.ToString());
		int frames = 0;
		for (; hookshot.HookState == Hookshot.State.Retracting; frames++)
			Run(1);
		Show("retract", hookshot.HookState + " after " + frames + " frames, player joint enabled " + joint.enabled);

		Run(26);
		a.pad1.LeftStickX = -1; // aim at player 2
		a.pad1.Action3.SetState(true);
		Run(1);
		a.pad1.LeftStickX = 0;
		// At most 50 frames, one second, ending once the handler sets killed.
		for (int i = 0; i < 50 && !killed; i++)
			Run(1);
		a.pad1.Action3.SetState(false);
		Run(1);
		// The copy's name gets "(Clone)" from Instantiate, and Find skips objects not active in
		// the hierarchy.
		GameObject dead = GameObject.Find("DeadPlayer(Clone)");
		Show("kill", "dead copy at " + dead.transform.position + ", pieces " + string.Join(" ", dead.GetComponentsInChildren<Rigidbody2D>().Select(rb => rb.velocity)) + ", hook " + hookshot.HookState);
		Show("score", "player 1 markers " + string.Join(" ", new[] { a.ui.player1Score1, a.ui.player1Score2, a.ui.player1Score3, a.ui.player1Score4, a.ui.player1Winner }.Select(m => m.activeSelf)));
		Transform tiles = a.environment.transform.FindChild("Tiles");
		Run(10);
		Show("shake", "tiles at " + tiles.localPosition);
		Run(60);
		Show("shaken", "tiles back at " + tiles.localPosition);

		// Held for one frame, as WasPressed is true only in the frame the button went down.
		a.pad1.Action1.SetState(true);
		Run(1);
		a.pad1.Action1.SetState(false);
		Run(1);
		Show("jump", "velocity " + p.rigidbody2D.velocity);

		a.pad1.LeftStickX = -1;
		// Walks left until x is -19 or less, past the teleport strip and near its target at -20.
		while (p.transform.position.x > -19)
			Run(1);
		Show("teleport", "player at " + p.transform.position);
		killed = false;
		for (int i = 0; i < 100 && !killed; i++)
			Run(1);
		// False once destroyed, since activeInHierarchy checks the gone flag.
		Show("pit", "player 1 in the scene " + p.gameObject.activeInHierarchy);

		a.ui.PressTitleButton();
		Show("title button", a.ui.titleScreenButton.animator.played);
	}
}
