using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's frame time and the XR controllers are shared state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bowser.Legacy.Tests
{
	/// <summary>
	/// Records what the handler hands to its caller's sound, haptics and registration interfaces.
	/// </summary>
	internal class Recorder : IBowserButtonTriggerHandler, IBowserButtonHaptics, IBowserButtonRegistrationListener
	{
		public readonly List<(Vector3 position, BowserButtonData.SoundEffect sound)> clicks = new List<(Vector3, BowserButtonData.SoundEffect)>();

		public readonly List<Vector3> hovers = new List<Vector3>();

		public readonly List<(RGXR_Device device, float amplitude, float duration)> haptics = new List<(RGXR_Device, float, float)>();

		public readonly List<string> registrations = new List<string>();

		public void OnButtonClicked(Vector3 position, BowserButtonData.SoundEffect pressSound)
		{
			clicks.Add((position, pressSound));
		}

		public void OnButtonHover(Vector3 position)
		{
			hovers.Add(position);
		}

		public void PlayHaptics(RGXR_Device device, float amplitude, float duration)
		{
			haptics.Add((device, amplitude, duration));
		}

		public void OnButtonRegistered(BowserButtonData buttonData)
		{
			registrations.Add("registered " + buttonData.gameObject.name);
		}

		public void OnButtonUnregistered(BowserButtonData buttonData)
		{
			registrations.Add("unregistered " + buttonData.gameObject.name);
		}
	}

	/// <summary>
	/// Builds a button whose every effect field is assigned, under a root at (0, 1, 0).
	/// </summary>
	internal static class TestButtons
	{
		public static BowserButtonData Create(BowserButtonData.PressEffect pressEffect, string name = "TestButton")
		{
			var root = new GameObject(name);
			root.transform.localPosition = new Vector3(0, 1, 0);
			var button = root.AddComponent<BowserButtonData>();
			button.pressEffect = pressEffect;
			button.buttonVisuals = Child(root, "Visuals");
			button.pressedButtonVisuals = Child(root, "PressedVisuals");
			button.hoverButtonVisuals = Child(root, "HoverVisuals");
			button.mechanicalButtonVisuals = button.buttonVisuals;
			button.image = button.buttonVisuals.AddComponent<Image>();
			button.meshFilter = button.buttonVisuals.AddComponent<MeshFilter>();
			button.meshFilter.mesh = new Mesh();
			button.buttonRenderer = button.buttonVisuals.AddComponent<Renderer>();
			button.buttonRenderer.sharedMaterial = new Material();
			button.buttonText = button.buttonVisuals.AddComponent<TextMeshPro>();
			button.buttonTextUGUI = button.buttonVisuals.AddComponent<TextMeshProUGUI>();

			return button;
		}

		private static GameObject Child(GameObject root, string name)
		{
			var child = new GameObject(name);
			child.transform.parent = root.transform;

			return child;
		}

		/// <summary>
		/// One engine frame of the given length.
		/// </summary>
		public static void Frame(this BowserButtonHandler handler, float deltaTime)
		{
			Time.deltaTime = deltaTime;
			handler.Tick();
		}
	}
}
