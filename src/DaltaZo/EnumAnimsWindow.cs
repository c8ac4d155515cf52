/*
 * Enumerates intro and outro animation kinds for windows, with None as -1.
 */
namespace DaltaZo
{
	public class EnumAnimsWindow
	{
		public enum IN
		{
			None = -1,
			WindowIN = 0,
			PopupIN = 1,
			MainMenuIN = 2,
		}

		public enum OUT
		{
			None = -1,
			WindowOUT = 0,
			PopupOUT = 1,
			MainMenuOUT = 2,
		}
	}
}
