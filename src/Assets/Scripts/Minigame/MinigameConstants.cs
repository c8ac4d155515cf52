/*
 * A ScriptableObject of tunable speed, jump, drag and water-entry values, edited per asset;
 * DRAG_IN_AIR has no initializer, so it starts at zero.
 */
using UnityEngine;

public class MinigameConstants : ScriptableObject
{
	public float SPEED_BASE_MAXSPEED = 12f;

	public float MAXSPEED_FACTOR = 25f;

	public float JUMP_SWIPE_BASE_SPEED = 0.7f;

	public float JUMP_SWIPE_FACTOR = 15f;

	public float JUMP_FLOATINESS = 1f;

	public float JUMP_FLOATINESS_FACTOR = 0.1f;

	public float DRAG_IN_WATER = 40f;

	public float DRAG_IN_AIR;

	public float DRAG_IN_WATER_STOP_MOVING = 0.5f;

	public float VACCUUM_MULTIPLIER_ON_ENTERING_WATER = 5f;
}
