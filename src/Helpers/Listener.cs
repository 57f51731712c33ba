/*
 * Create fills a reference with a new T only while it is null, so calling it again keeps the
 * existing instance; Dispose disposes a non-null reference and then always resets it to default,
 * even when it was already null.
 */
using System;

namespace Helpers
{
	public static class Listener
	{
		public static void Create<T>(ref T listener) where T : new()
		{
			if (listener == null)
				listener = new T();
		}

		public static void Dispose<T>(ref T listener) where T : IDisposable
		{
			if (listener != null)
				listener.Dispose();

			listener = default(T);
		}
	}
}
