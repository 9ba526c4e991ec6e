// Stand-in for the engine's XR input (UnityEngine.XR), which these machines lack. The host
// connects a controller at a node; a device taken while it is connected reads the controller's
// trigger and records each haptic impulse sent to it, and one taken while nothing is connected
// reads nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
	public enum XRNode
	{
		LeftHand,
		RightHand
	}

	public struct InputFeatureUsage<T>
	{
		public InputFeatureUsage(string name)
		{
			this.name = name;
		}

		public string name { get; }
	}

	public static class CommonUsages
	{
		public static readonly InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
	}

	/// <summary>
	/// The host's side of a connected controller.
	/// </summary>
	public class XRController
	{
		public float trigger;

		public readonly List<(uint channel, float amplitude, float duration)> hapticImpulses = new List<(uint, float, float)>();
	}

	public static class InputDevices
	{
		private static readonly Dictionary<XRNode, XRController> controllers = new Dictionary<XRNode, XRController>();

		public static XRController Connect(XRNode node)
		{
			var controller = new XRController();
			controllers[node] = controller;

			return controller;
		}

		public static void Disconnect(XRNode node)
		{
			controllers.Remove(node);
		}

		public static InputDevice GetDeviceAtXRNode(XRNode node)
		{
			controllers.TryGetValue(node, out XRController controller);

			return new InputDevice(controller);
		}
	}

	/// <summary>
	/// Two devices are equal when they stand for the same controller.
	/// </summary>
	public struct InputDevice : IEquatable<InputDevice>
	{
		private readonly XRController controller;

		internal InputDevice(XRController controller)
		{
			this.controller = controller;
		}

		public bool TryGetFeatureValue(InputFeatureUsage<float> usage, out float value)
		{
			bool readable = controller != null && usage.name == CommonUsages.trigger.name;
			value = readable ? controller.trigger : 0;

			return readable;
		}

		public bool SendHapticImpulse(uint channel, float amplitude, float duration)
		{
			controller?.hapticImpulses.Add((channel, amplitude, duration));

			return controller != null;
		}

		public bool Equals(InputDevice other)
		{
			return controller == other.controller;
		}

		public override bool Equals(object obj)
		{
			return obj is InputDevice other && Equals(other);
		}

		public override int GetHashCode()
		{
			return controller?.GetHashCode() ?? 0;
		}

		public static bool operator ==(InputDevice a, InputDevice b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(InputDevice a, InputDevice b)
		{
			return !a.Equals(b);
		}
	}
}
