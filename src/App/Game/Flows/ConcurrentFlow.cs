/*
 * Flow with no order: Advance never moves and clears Next, Seek jumps to any element in the list,
 * and Rewind clears both.
 */
using UnityEngine;

namespace App.Game.Flows {
  public class ConcurrentFlow : Flow {
    // Public
    public override bool Advance() {
      // Always returns false, so callers that loop on Advance stop at once.
      Next = null;
      return false;
    }
    public override bool Seek(FlowElement element) {
      // A null element, or one not in Elements, leaves the position unchanged.
      if (element != null && Elements.Contains(element)) {
        Current = element;
        Next = null;
        return true;
      }
      return false;
    }
    public override void Rewind() {
      Current = null;
      Next = null;
    }
  }
}
