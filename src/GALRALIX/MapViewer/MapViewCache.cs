/*
 * Thread-safe cache of map wrappers keyed by their ID, where every operation takes the same
 * private lock around one shared dictionary.
 */
using System.Collections.Generic;

namespace GALRALIX.MapViewer
{
    public class MapViewCache
    {
        public bool Contains(int id)
        {
            lock (lock_)
            {
                return cache_.ContainsKey(id);
            }
        }
        /// <summary>
        /// Stores under wrapper.ID and replaces any entry with that ID; always returns true.
        /// </summary>
        public bool Set(MapWrapper wrapper)
        {
            lock (lock_)
            {
                cache_[wrapper.ID] = wrapper;
                return true;
            }
        }
        /// <summary>
        /// Returns null instead of throwing when the ID is absent.
        /// </summary>
        public MapWrapper Get(int id)
        {
            lock (lock_)
            {
                if (cache_.ContainsKey(id))
                {
                    return cache_[id];
                }
                else
                {
                    return null;
                }
            }
        }
		/// <summary>
        /// Очистка кэша.
		/// </summary>
		public void Clear()
		{
			lock(lock_)
			{
				cache_.Clear();
			}
		}

        private IDictionary<int, MapWrapper> cache_ = new Dictionary<int, MapWrapper>();

        /// <summary>
        /// Guards every access to cache_.
        /// </summary>
        private readonly object lock_ = new object();
    }
}
