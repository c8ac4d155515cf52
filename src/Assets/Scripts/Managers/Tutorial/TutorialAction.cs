/// <summary>
/// What the player does that a tutorial may wait for.
/// </summary>
public enum TutorialAction
{
	None,
	NoneSpecific,
	TutorialNext,
	BuildTutorial_MoveBuilding,
	BuildTutorial_Rotate,
	ChooseTrainer_Choose,
	ClickFeed,
	ClickNurture,
	ClickQuit,
	ConfirmationAccept,
	CustomizeAnimal_Equip,
	CustomizeAnimal_Remove,
	DailySpin_Spin,
	Nurturing_Feed,
	Nurturing_Move,
	Nurturing_Poke,
	Nurturing_Rub,
	Nurturing_Stats,
	PlayCustom_ClickPlay,
	PlayCustom_SelectAnimal,
	StageSelector_EnterStageSelector,
	StageSelector_GoToStage1,
	Stage_SequenceComplete,
}
