/*
 * Holds the hand and index-finger trigger proxies used by BowserButtonPhysicalTrigger, and Clear
 * drops every subscriber on whichever proxies are assigned.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Bowser.Legacy
{
	public class BowserButtonPhysicalTriggerData : BowserPhysicalHandData
	{
		public TriggerProxy handTriggerProxy;
		public TriggerProxy indexFingerTriggerProxy;

		public void Clear()
		{
			if (indexFingerTriggerProxy)
			{
				indexFingerTriggerProxy.Clear();
			}

			if (handTriggerProxy)
			{
				handTriggerProxy.Clear();
			}
		}
	}
}
