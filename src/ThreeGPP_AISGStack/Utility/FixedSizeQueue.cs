/*
 * Bounded FIFO that accepts every item and, once the count exceeds Capacity, drops the oldest and
 * returns it through the ref argument.
 */
using System;
using System.Collections.Generic;

namespace ThreeGPP_AISGStack.Utility
{
    public class FixedSizeQueue<T>
    {
        private Queue<T> q = new Queue<T>();

        public int Capacity { get; set; }

        public FixedSizeQueue(Int32 capacity)
        {
            Capacity = capacity;
        }

        /// <summary>
        /// Returns true only when an item was dropped, and overflow is left untouched otherwise.
        /// Lowering Capacity later removes at most one item per call.
        /// </summary>
        public bool Enqueue(T obj, ref T overflow)
        {
            bool overflowed = false;
            q.Enqueue(obj);
            if (q.Count > Capacity)
            {
                overflow = q.Dequeue();
                overflowed = true;
            }
            return overflowed;
        }
    }
}
