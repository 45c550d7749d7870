/*
 * Callbacks for a MeshAnimator's jump, play and stop events, each passing the animator.
 */
using MeshAnimator = IxneTro.MeshAnimator;
namespace MelvoRo
{	

	public interface IMeshAnimatorObserver
	{
		
		void OnMeshAnimatorJump(MeshAnimator animator);
		void OnMeshAnimatorPlay(MeshAnimator animator);
		void OnMeshAnimatorStop(MeshAnimator animator);		
		
	}
	
}
