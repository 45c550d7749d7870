/*
 * On enable, in the editor as well as in play, gives every child MeshRenderer whose material name
 * exactly matches a listed name the replacement material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixMaterials : MonoBehaviour
{	
	
	//set this list of names to check against for bad materials
	[SerializeField]
	protected string[]  m_BadMaterials;
	
	//set this for a good material to swap in
	[SerializeField]
	protected Material  m_ReplacementMatertial;

	void OnEnable()
	{
		
		// Cache our renderers
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		
		// Compare each renderer to the materials we have deemed bad/buggy
		
		foreach (var renderer in renderers)
		{
			
			// Set our flag to false
			
			bool willSwapMaterial = false;
			
			// Compare this renderers material name to each bad material
			
			foreach (var badMaterial in m_BadMaterials)
			{
				
				// Only the renderer's sharedMaterial is checked, and renderers without one are
				// skipped.
				if (renderer.sharedMaterial != null && renderer.sharedMaterial.name == badMaterial)
				{
					willSwapMaterial = true;
				}
				
			}
			
			// If it's bad then put in a good material
			
			if (willSwapMaterial)
			{
				Debug.Log("Swapping in good material!");
				// Assigning sharedMaterial puts the asset itself on the renderer rather than a
				// per-renderer copy.
				renderer.sharedMaterial = m_ReplacementMatertial;
			}
			
		}
		
	}
	
}
