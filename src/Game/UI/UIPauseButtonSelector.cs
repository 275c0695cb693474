/*
 * Pause-menu button that reads input only while the pause screen shows, runs Setup again when
 * PauseEvent reports paused and deselects itself when it reports unpaused.
 */
using core;
using core.utilities;

namespace Game.UI
{
	public class UIPauseButtonSelector : UIButtonSelector
	{
		private PauseController _pauseController;
		
		protected override void Init()
		{
			EventDispatcher.PauseEvent += HandlePauseInput;
			base.Init();
		}

		protected override void Reference()
		{
			_pauseController = Finder.FindPauseController();
			base.Reference();
		}
		
		protected override void Cleanup()
		{
			EventDispatcher.PauseEvent -= HandlePauseInput;
			base.Cleanup();
		}
		
		protected override void Gameplay()
		{
			// _pauseController is set in Reference, which runs from Start, before Unity's first
			// Update.
			if (!_pauseController.PauseShowing)
				return;
			
			base.Gameplay();
		}

		private void HandlePauseInput(bool paused)
		{
			if (paused)
			{
				Setup();
				return;
			}
			
			PointerExit();
		}
	}
}
