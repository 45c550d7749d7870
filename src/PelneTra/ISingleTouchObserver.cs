/*
 * An observer of single touches. An observer that returns true from OnTouchBegan owns that touch
 * and receives its moves and its end or cancellation.
 */
namespace PelneTra
{

	public interface ISingleTouchObserver
	{

		bool OnTouchBegan(Touch touch);
		void OnTouchMoved(Touch touch);
		void OnTouchEnded(Touch touch);
		void OnTouchCancelled(Touch touch);

	}

}
