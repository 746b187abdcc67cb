using System;
using System.Collections.Generic;
using System.Threading;

namespace EasyTrackerDomainModel.DataAccessLayer.Helper
{
    /// <summary>A list read on first use and read again after any write of its kind of row (Written).</summary>
    public class CachedList<T>
    {
        private static int writes;
        private readonly Func<List<T>> load;
        private List<T> items;
        private int loadedAt;

        public CachedList(Func<List<T>> load)
        {
            this.load = load;
        }

        public List<T> Items
        {
            get
            {
                if (items == null || loadedAt != writes)
                {
                    loadedAt = writes;
                    items = load();
                }
                return items;
            }
        }

        public static void Written()
        {
            Interlocked.Increment(ref writes);
        }
    }
}
