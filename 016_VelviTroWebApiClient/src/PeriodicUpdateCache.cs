using System;

namespace VelviTro.WebApi.Client
{
	/// <summary>
	/// Holds a value that is loaded again once the update interval has passed since the last load.
	/// </summary>
	public class PeriodicUpdateCache<T> where T : class
	{
		private readonly TimeSpan _updateInterval;
		private readonly Func<T> _load;
		private readonly object _sync = new object();
		private DateTime _loadedAt = DateTime.MinValue;
		private T _cache;

		public PeriodicUpdateCache(TimeSpan updateInterval, Func<T> load)
		{
			_updateInterval = updateInterval;
			_load = load;
		}

		/// <summary>The value, loaded again when it is older than the update interval.</summary>
		public T Cache
		{
			get
			{
				lock (_sync)
				{
					if (DateTime.UtcNow - _loadedAt >= _updateInterval)
					{
						_cache = _load();
						_loadedAt = DateTime.UtcNow;
					}
					return _cache;
				}
			}
		}
	}
}
