/// <summary>
/// The scenes of the game; the name of an id is the scene's name.
/// </summary>
public class SceneID
{
	public enum ID
	{
		None,
		Navigation,
		Gameplay,
		AnimalSelector,
		NurtureArea,
		TropicalTheatre,
	}
}
