/*
 * Creates one instance per T on first access, using double-checked locking on a volatile field. T
 * may have no public constructor, and the instance is built through a non-public one.
 */
using System;
using System.Reflection;

namespace HeatMaps
{
	public class Singleton<T>
		where T : class
	{
		private static volatile T _instance;
		private static readonly object _syncRoot = new Object();

		public static T Instance
		{
			get
			{
				if (null == _instance)
				{
					lock (_syncRoot)
					{
						if (_instance == null)
						{
							var type = typeof(T);

							// GetConstructors returns only public constructors, so a private
							// constructor passes this check.
							if (type.GetConstructors().Length > 0)
								throw new InvalidOperationException(
									string.Format(
										"{0} has at least one accessible ctor " +
										"making it impossible to enforce singleton behavior",
										type.Name)
									);

							_instance = (T) Activator.CreateInstance(type, true);
						}
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// After this call, the next Instance access creates a new object.
		/// </summary>
		public static void DestroyInstance()
		{
			lock (_syncRoot)
			{
				_instance = default(T);
			}
		}
	}
}
