/*
 * Base for trap rules. Apply checks a trap and may change its state.
 */
using UnityEngine;

namespace App.Game.Actions.Traps.Conditions {
	public abstract class Condition : MonoBehaviour {
		public int Priority { get; set; }
		public abstract bool Apply(TrapController trap);
	}
}
