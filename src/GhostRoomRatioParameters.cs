/*
 * Specializes RatioParameters for plain RatioParameter presets. The override only calls the base
 * method.
 */
using UnityEngine;

public class GhostRoomRatioParameters : RatioParameters< RatioParameter > {
	protected override void CheckRatios(){
		base.CheckRatios ();
	}
}
