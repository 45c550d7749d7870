/*
 * Pool contract: Depool hands out an element, Repool takes one back, and Cleanup receives one.
 */
using UnityEngine;

namespace TalveLio
{

	public interface IComponentPool
	{

		void Cleanup(IComponentPoolElement element);
		IComponentPoolElement Depool();
		void Repool(IComponentPoolElement element);

	}

}
