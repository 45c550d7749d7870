/*
 * Callbacks an element gets from its pool when it is depooled and when it is repooled.
 */
using UnityEngine;

namespace TalveLio
{

	public interface IComponentPoolElement
	{

		void OnDepool(IComponentPool pool);
		void OnRepool(IComponentPool pool);

	}

}
