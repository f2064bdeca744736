// Stand-in for AutomaLibrary.Ioc.Resolver and AutomaLibrary.Serialization.IJsonSerializer (a
// private library's service locator and JSON serializer; not served), with only the members this
// project calls. The resolver knows the JSON serializer, which is Newtonsoft.Json.
using System;
using System.Collections.Generic;
using AutomaLibrary.Serialization;

namespace AutomaLibrary.Serialization
{
	public interface IJsonSerializer
	{
		T Deserialize<T>(string data);
	}

	/// <summary>IJsonSerializer over Newtonsoft.Json.</summary>
	public class JsonNetSerializer : IJsonSerializer
	{
		public T Deserialize<T>(string data)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(data);
		}
	}
}

namespace AutomaLibrary.Ioc
{
	public static class Resolver
	{
		private static readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>
		{
			{ typeof(IJsonSerializer), () => new JsonNetSerializer() },
		};

		/// <summary>Gives a new instance of the service T; throws when T is not known.</summary>
		public static T Resolve<T>() where T : class
		{
			Func<object> factory;
			if (!factories.TryGetValue(typeof(T), out factory))
			{
				throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
			}
			return (T)factory();
		}
	}
}
