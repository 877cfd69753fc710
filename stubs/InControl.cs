// Small replacement for InControl (gamepad input for Unity), written from its callers in src/: the list of
// devices, a device's left stick and the two buttons that src/ reads. The host fills InputManager.Devices
// and sets each control's state before a frame.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public static class InputManager
	{
		public static readonly List<InputDevice> Devices = new List<InputDevice>();
	}

	public class InputDevice
	{
		/// <summary>A device at rest, for a player without a gamepad.</summary>
		public static readonly InputDevice Null = new InputDevice();

		public float LeftStickX;
		public float LeftStickY;
		/// <summary>Jump.</summary>
		public readonly InputControl Action1 = new InputControl();
		/// <summary>Hookshot.</summary>
		public readonly InputControl Action3 = new InputControl();
	}

	public class InputControl
	{
		int _downFrame = -1;

		public bool IsPressed { get; private set; }
		/// <summary>True only in the frame in which the button went down.</summary>
		public bool WasPressed { get { return IsPressed && _downFrame == Time.frameCount; } }

		public void SetState(bool pressed)
		{
			if (pressed && !IsPressed) _downFrame = Time.frameCount;
			IsPressed = pressed;
		}
	}
}
