/*
 * Flow that walks Elements in their stored order, which Flow.Awake sorts by name, through a queue.
 * Next is always loaded one step ahead of Current.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App.Game.Flows {
  public class FixedFlow : Flow {
    // Internal
    protected Queue<FlowElement> Queue { get; set; }
    protected FlowElement Dequeue() {
      // An empty queue yields null, which marks the end.
      return Queue.Count > 0 ? Queue.Dequeue() : null;
    }
    
    // Public
    public override bool Advance() {
      // Example with A and B: after Rewind, Current is null and Next is A. Advance gives A with
      // Next B, then B with Next null. A further Advance returns false.
      if (Next != null) {
        Current = Next;
        Next = Dequeue();
        return true;
      }
      return false;
    }
    public override bool Seek(FlowElement element) {
      // Seek replays from the start. If the element is never reached, the flow is left at the end
      // with Current on the last element.
      Rewind();
      while(Advance()) {
        if (Current == element) {
          return true;
        }
      }
      return false;
    }
    public override void Rewind() {
      Queue = new Queue<FlowElement>(Elements.ToArray());
      Current = null;
      Next = Dequeue();
    }
  }
}
