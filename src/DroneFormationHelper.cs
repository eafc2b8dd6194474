using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands each protecting drone a slot of its owner's formation and keeps it while the drone lives.
/// </summary>
public class DroneFormationHelper : MonoBehaviour
{
	public Transform[] formationPositions;
	public Transform[] healerPositions;

	Dictionary<Transform, Transform> slotHolders = new Dictionary<Transform, Transform>();

	/// <summary>
	/// Null when every slot is held by an active drone.
	/// </summary>
	public Transform getFormationPosition(Transform me, bool healer)
	{
		Transform freeSlot = null;
		Transform holder;
		foreach (Transform slot in healer ? healerPositions : formationPositions)
		{
			slotHolders.TryGetValue(slot, out holder);
			if (holder == me)
			{
				return slot;
			}
			if (freeSlot == null && (holder == null || !holder.gameObject.activeInHierarchy))
			{
				freeSlot = slot;
			}
		}
		if (freeSlot != null)
		{
			slotHolders[freeSlot] = me;
		}
		return freeSlot;
	}
}
