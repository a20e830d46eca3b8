using com.evnetec.infra.ui.bubble;
using com.evnetec.smartturns.core;

namespace com.evnetec.smartturns.tutorial
{
	public class ClassicModeTutorialResolver : IBubbleResolver
	{
		public void OnPageEnter(int pageIndex, BubblePopupData data)
		{
			// ignore
		}

		public void OnPageExit(int pageIndex, BubblePopupData data)
		{
			// ignore
		}

		public void OnPageFinish(int pageIndex, BubblePopupData data)
		{
			switch (pageIndex)
			{
				// the third page is when touching the right side
				case 2:
					Game.Instance.Level.Input.SimulateTouch(2, 2);
					break;

				// the fifth page is when touching the top side
				case 4:
					Game.Instance.Level.Input.SimulateTouch(0, 4);
					break;
			}
		}
	}
}
