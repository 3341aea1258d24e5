using System.Collections.Generic;

namespace AlsaVik
{
    /// <summary>
    /// Stack shared by several threads; Pop gives null when it is empty.
    /// </summary>
    public class xStack<T> where T : class
    {
        private Stack<T> Items = new Stack<T>();

        public void Push(T Item)
        {
            lock (Items)
                Items.Push(Item);
        }

        public T Pop()
        {
            lock (Items)
                return Items.Count > 0 ? Items.Pop() : null;
        }
    }
}
