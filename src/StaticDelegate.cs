using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Dcl
{
	#region StaticDelegateBase

	/// <summary>
	/// A subscriber list shared by every instance that adds to it. Each entry remembers the owner
	/// that added it, so an owner removes only its own entries. The list is locked, since the key
	/// thread reads it while callers add and remove.
	/// </summary>
	internal abstract class StaticDelegateBase
	{
		protected readonly List<KeyValuePair<object, Delegate>> _entries = new List<KeyValuePair<object, Delegate>>();

		/// <summary>
		/// A copy of the handlers, in the order they were added.
		/// </summary>
		public Delegate[] GetInvocationList()
		{
			lock (_entries)
			{
				return _entries.ConvertAll(entry => entry.Value).ToArray();
			}
		}
	}

	#endregion // StaticDelegateBase

	#region StaticDelegate

	internal class StaticDelegate<T> : StaticDelegateBase where T : Delegate
	{
		public void Add(object owner, T handler)
		{
			lock (_entries)
			{
				_entries.Add(new KeyValuePair<object, Delegate>(owner, handler));
			}
		}

		/// <summary>
		/// Takes out the last entry that this owner added with this handler, if there is one.
		/// </summary>
		public void Remove(object owner, T handler)
		{
			lock (_entries)
			{
				int index = _entries.FindLastIndex(entry => entry.Key == owner && Equals(entry.Value, handler));
				if (index >= 0)
					_entries.RemoveAt(index);
			}
		}
	}

	#endregion // StaticDelegate
}
