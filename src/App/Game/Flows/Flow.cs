/*
 * Base for sequences of FlowElements. In Awake it gathers them from its children, including
 * inactive ones, sorts them by name, and calls Rewind to set the starting Current and Next.
 * Subclasses decide how Advance, Seek and Rewind move through the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App.Game.Flows {
  public abstract class Flow : MonoBehaviour {
    // State
    public List<FlowElement> Elements { get; set; }
    public FlowElement Current { get; set; }
    public FlowElement Next { get; set; }
    public abstract bool Advance();
    public abstract bool Seek(FlowElement element);
    public abstract void Rewind();
    
    // Public
    public virtual void RewindUnlessNextExists() {
      // Keeps the current position while something still follows; otherwise starts over.
      if (Next == null) {
        Rewind();
      }
    }
    
    // Lifecycle
    public virtual void Awake() {
      Elements = new List<FlowElement>(GetComponentsInChildren<FlowElement>(true));
      // string.CompareTo compares character by character, so "Step10" sorts before "Step2".
      Elements.Sort(delegate(FlowElement element, FlowElement other) { return element.name.CompareTo(other.name); });
      Rewind();
    }
  }
}
