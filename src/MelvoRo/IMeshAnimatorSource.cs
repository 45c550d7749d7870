/*
 * Supplies a MeshAnimation through a read-only Animation property.
 */
using MeshAnimation = IxneTro.MeshAnimationAsset;
namespace MelvoRo
{
	
	public interface IMeshAnimatorSource
	{
		MeshAnimation Animation { get; }
	}
	
}
