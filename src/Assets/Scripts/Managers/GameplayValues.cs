/// <summary>
/// The tuning of the game: the energy (0 to 1) that a show costs and that food gives back, the hours that refill an
/// animal's energy from empty, and the gold given for connecting to Facebook.
/// </summary>
public class GameplayValues : Singleton<GameplayValues>
{
	#region Members
	public float m_EnergyLost_Standard = 0.25f;
	public float m_EnergyLost_Custom = 0.1f;
	public float m_EnergyGain_DolphinFood = 0.25f;
	public float m_EnergyGain_Fish = 0.05f;
	/// <summary>
	/// With 4 hours, energy rises by 1/14400 per second, so the 0.25 spent on a standard show comes
	/// back in one hour.
	/// </summary>
	public float m_ReplenishHours = 4f;
	public int m_RewardConnected = 500;
	#endregion
}
