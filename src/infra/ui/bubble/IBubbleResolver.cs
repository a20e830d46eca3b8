/*
 * Declares arrow placements for a bubble popup, and the callbacks a resolver implements for
 * entering, finishing and exiting a popup page, each given the page index and its data.
 */
namespace com.evnetec.infra.ui.bubble
{
	public enum BubbleArrowPosition
	{
		None, Top, Right, Bottom, Left
	}
	
	public interface IBubbleResolver
	{
		void OnPageEnter(int pageIndex, BubblePopupData data);
		void OnPageFinish(int pageIndex, BubblePopupData data);
		void OnPageExit(int pageIndex, BubblePopupData data);
	}
}
