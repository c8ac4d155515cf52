/// <summary>
/// The show scene of each theatre theme.
/// </summary>
public static class TheatreThemeScenes
{
	public static SceneID.ID GetScene(TheatreTheme i_Theme)
	{
		switch (i_Theme)
		{
			case TheatreTheme.Tropical:
				return SceneID.ID.TropicalTheatre;
			default:
				return SceneID.ID.None;
		}
	}
}
