/*
 * Forwards Unity's trigger-enter message as an event that carries its own collider, cached in
 * Awake, and the other collider. Clear drops all subscribers.
 */
using System;
using UnityEngine;

namespace Bowser.Legacy
{
	public class TriggerProxy : MonoBehaviour
	{
		private Collider myCollider;

		public event Action<Collider, Collider> onTriggerEnter;

		private void Awake()
		{
			myCollider = GetComponent<Collider>();
		}

		public void OnTriggerEnter(Collider other)
		{
			onTriggerEnter?.Invoke(myCollider, other);
		}

		public void Clear()
		{
			onTriggerEnter = null;
		}
	}
}
