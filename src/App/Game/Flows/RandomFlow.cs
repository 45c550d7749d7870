/*
 * Flow that visits Elements in a shuffled order, using a queue as FixedFlow does. Rewind
 * reshuffles, and when a Current exists it moves that element to the end so it is not repeated
 * straight away. Seek makes the given element current and queues all the others in a fresh random
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App.Game.Flows {
  public class RandomFlow : Flow {
    // Internal
    protected Queue<FlowElement> Queue { get; set; }
    protected FlowElement Dequeue() {
      return Queue.Count > 0 ? Queue.Dequeue() : null;
    }
    protected List<FlowElement> GetRandomizedList() {
      List<FlowElement> list = new List<FlowElement>(Elements.ToArray());
      
      System.Random random = new System.Random();
      
      int n = list.Count;
      int k = 0;
      FlowElement temp;
      // Fisher–Yates shuffle: each index n, from the last down to 1, swaps with a random k from 0
      // to n. Example with [A,B,C]: at n=2, C swaps with any of the three positions; at n=1, the
      // first two positions may swap.
      while (n > 1) {
        n--;
        k = random.Next(n+1);
        temp = list[k];
        list[k] = list[n];
        list[n] = temp;
      }
      
      return list;
    }
    
    // Public
    public override bool Advance() {
      if (Next != null) {
        Current = Next;
        Next = Dequeue();
        return true;
      }
      return false;
    }
    public override bool Seek(FlowElement element) {
      if (element != null && Elements.Contains(element)) {
        List<FlowElement> list = GetRandomizedList();
        // The sought element becomes Current, so it is taken out of the queue to avoid a repeat.
        list.Remove(element);
        Queue = new Queue<FlowElement>(list.ToArray());
        Current = element;
        Next = Dequeue();
        return true;
      }
      return false;
    }
    public override void Rewind() {
      List<FlowElement> list = GetRandomizedList();
      // Example: a shuffle gives [B,A,C] with Current A. A moves to the end, giving [B,C,A].
      // Current is then cleared and Next becomes B.
      if (Current != null && list.Contains(Current)) {
        list.Remove(Current);
        list.Add(Current);
      }
      Queue = new Queue<FlowElement>(list.ToArray());
      Current = null;
      Next = Dequeue();
    }
  }
}
