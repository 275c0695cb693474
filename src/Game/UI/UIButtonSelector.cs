namespace Game.UI
{
	/// <summary>
	/// Selector of a plain button: the base navigation, click and selection behaviour with nothing
	/// added. Subclasses such as UIPauseButtonSelector narrow when it takes input.
	/// </summary>
	public class UIButtonSelector : UIOptionSelectorBase
	{
	}
}
