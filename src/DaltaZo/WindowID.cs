namespace DaltaZo
{
	/// <summary>
	/// The windows of the game; the name of an id is the name of its view in Resources/Windows.
	/// </summary>
	public class WindowID
	{
		public enum ID
		{
			None,
			AchievementPopup,
			AdsPopup,
			AnimalLevelUpPopup,
			ChooseAnimalPopup,
			ConfirmationPopup,
			CreditsWindow,
			CustomShowsPopup,
			DailyRewardPopup,
			FashionConfirmationPopup,
			FashionWindow,
			FxTrailWindow,
			LevelSelectorWindow,
			LoadingWindow,
			MessagePopup,
			MinigameBallWindow,
			MinigameFeedWindow,
			MinigameHuntWindow,
			NotificationsPopup,
			NurtureWindow,
			OptionPopup,
			PausePopup,
			PriceConfirmationPopup,
			PurchaseItemPopup,
			ResultPopup,
			SelectAnimalWindow,
			ServerLoadingWindow,
			ShopPopup,
			ShowHudWindow,
			StageLockedPopup,
			StarResultWindow,
			StartShowPopup,
			TitleWindow,
			TransitionScreen_Generic,
			TransitionScreen_Stage,
			TravelPopup,
			TutorialPopup,
			UnlockByVideoPopup,
			VisitorHUDWindow,
			WaitPopup,
		}
	}
}
