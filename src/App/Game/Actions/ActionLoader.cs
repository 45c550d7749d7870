/*
 * Loads content while the mesh is on screen: becoming visible starts the Load coroutine by name,
 * and becoming invisible stops it and calls Unload.
 */
using System.Collections;
using UnityEngine;

namespace App.Game.Actions
{
	public class ActionLoader : MonoBehaviour
	{	
		protected MeshRenderer m_Renderer;
		
		public bool IsVisible
		{
			get
			{
				return m_Renderer.isVisible;
			}
		}

		protected virtual void Awake()
		{
			m_Renderer = GetComponent<MeshRenderer>();
		}
			
		public virtual void OnBecameVisible()
		{
			StartCoroutine("Load");
		}
		
		public virtual void OnBecameInvisible()
		{
			StopCoroutine("Load");
			Unload();
		}

		protected virtual IEnumerator Load()
		{
			yield break;
		}
		
		protected virtual void Unload()
		{
			
		}
	}
}
