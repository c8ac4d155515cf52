/// <summary>
/// The tutorials of the game.
/// </summary>
public enum TutorialState
{
	None,
	StageSelector,
	Stage1,
	StageResult,
	Nurturing,
	ChooseTrainer,
	CustomizeAnimal,
	DailySpin,
	AnimalLevelUp,
}
