// Stand-in for the host application's shared helpers that src/ calls.
using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared
{
	public class LruCache<TKey, TValue>
	{
		private readonly Dictionary<TKey, KeyValuePair<DateTime, TValue>> entries = new Dictionary<TKey, KeyValuePair<DateTime, TValue>>();

		private readonly TimeSpan maxAge;

		// src/ passes null for all but the age, so the others are not used.
		public LruCache(object? capacity, TimeSpan maxAge, object? onAdded, object? onRemoved)
		{
			this.maxAge = maxAge;
		}

		public TValue this[TKey key]
		{
			set
			{
				lock (entries)
					entries[key] = new KeyValuePair<DateTime, TValue>(DateTime.UtcNow, value);
			}
		}

		public TValue? GetValueOrDefault(TKey key)
		{
			lock (entries)
			{
				if (!entries.TryGetValue(key, out var entry))
					return default;
				if (DateTime.UtcNow - entry.Key <= maxAge)
					return entry.Value;
				entries.Remove(key);
				return default;
			}
		}
	}
}

namespace Oblatix.ManicTime.Shared.Helpers
{
	public static class UrlHelper
	{
		public static Uri? ExtractUrl(string text)
		{
			return Uri.TryCreate(text, UriKind.Absolute, out var url) ? url : null;
		}
	}

	public static class DictionaryExtensions
	{
		public static TValue? GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.TryGetValue(key, out var value) ? value : default;
		}
	}
}

namespace Oblatix.ManicTime.Shared.Logging
{
	public static class ApplicationLog
	{
		public static void WriteInfo(string message)
		{
			Console.WriteLine(message);
		}

		public static void WriteError(Exception exception)
		{
			Console.Error.WriteLine(exception);
		}
	}
}
