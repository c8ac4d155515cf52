using System;
using System.Collections.Generic;

/// <summary>
/// A wave of the show: the props it spawns after its start delay, or its gestures (isGesture); the time of the wave
/// between timeStepMinimum and timeStepMaximum sets how many spectators it wins or loses; spawnFish: the trainer throws
/// fish after it.
/// </summary>
[Serializable]
public class Sequence
{
    public float startDelay = 0f;
    public float timeStepMinimum = 0f;
    /// <summary>
    /// The time of the wave is measured against this range to win or lose spectators.
    /// </summary>
    public float timeStepMaximum = 20f;
    public bool isGesture = false;
    public bool spawnFish = false;
    /// <summary>
    /// Only one of the two lists is played, chosen by isGesture.
    /// </summary>
    public List<Prop> props = new List<Prop>();
    public List<GestureObject> gestures = new List<GestureObject>();
}
