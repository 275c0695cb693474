namespace Game.UI
{
	/// <summary>
	/// Selector of one colour button in the player's colour box. MainMenuShower enables the first
	/// one and selects it from outside when the box opens.
	/// </summary>
	public class UIColorBoxSelector : UIOptionSelectorBase
	{
	}
}
