// Stand-in for the Simple.OData.Client package (not served): a working OData v4 client over
// HttpClient and Newtonsoft.Json with only the members this project calls.
//   unbound function:  GET  {BaseUri}{Name}(a='text',b=1,c=null)   (collections/complex values go
//                      through parameter aliases: {Name}(list=@p1)?@p1=<URL-escaped JSON>)
//   unbound action:    POST {BaseUri}{Name}, body = JSON object of the arguments (application/json)
//   For<T>(set).FindEntriesAsync():  GET {BaseUri}{set}
// Responses are JSON: the result itself, or wrapped as {"@odata.context": ..., "value": ...}.
// A response with a non-success status throws WebRequestException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
	/// <summary>In the package this forces the OData v4 adapter assembly to load; here v4 is built in.</summary>
	public static class V4Adapter
	{
		public static void Reference() { }
	}

	public class ODataClientSettings
	{
		public Uri BaseUri { get; set; }

		/// <summary>The service root as a string; the same setting as <see cref="BaseUri"/>.</summary>
		public string UrlBase
		{
			get { return BaseUri == null ? null : BaseUri.AbsoluteUri; }
			set { BaseUri = value == null ? null : new Uri(value, UriKind.Absolute); }
		}

		public TimeSpan RequestTimeout { get; set; }

		/// <summary>Called with each request just before it is sent (e.g. to add authentication headers).</summary>
		public Action<HttpRequestMessage> BeforeRequest { get; set; }
	}

	/// <summary>Thrown when the service answers with a non-success HTTP status.</summary>
	public class WebRequestException : Exception
	{
		public WebRequestException(string message, HttpStatusCode code, string response)
			: base(message)
		{
			Code = code;
			Response = response;
		}

		public HttpStatusCode Code { get; }
		public string Response { get; }
	}

	public class ODataClient
	{
		// One HttpClient for the process (no socket exhaustion); the per-client RequestTimeout is
		// applied to each request through a cancellation token.
		private static readonly HttpClient Http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		private readonly ODataClientSettings settings;

		public ODataClient(ODataClientSettings settings)
		{
			this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public UnboundClient<T> Unbound<T>() where T : class
		{
			return new UnboundClient<T>(this);
		}

		public BoundClient<T> For<T>(string collectionName) where T : class
		{
			return new BoundClient<T>(this, collectionName);
		}

		internal string ServiceRoot
		{
			get
			{
				if (settings.BaseUri == null)
					throw new InvalidOperationException("ODataClientSettings.BaseUri is not set");
				string root = settings.BaseUri.AbsoluteUri;
				return root.EndsWith("/") ? root : root + "/";
			}
		}

		internal async Task<JToken> SendAsync(HttpMethod method, string relativeUrl, string jsonBody)
		{
			using (var request = new HttpRequestMessage(method, new Uri(ServiceRoot + relativeUrl)))
			{
				request.Headers.Accept.ParseAdd("application/json;odata.metadata=minimal");
				request.Headers.Add("OData-Version", "4.0");
				request.Headers.Add("OData-MaxVersion", "4.0");
				if (jsonBody != null)
					request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
				settings.BeforeRequest?.Invoke(request);

				using (var cts = settings.RequestTimeout > TimeSpan.Zero
					? new CancellationTokenSource(settings.RequestTimeout)
					: new CancellationTokenSource())
				using (var response = await Http.SendAsync(request, cts.Token).ConfigureAwait(false))
				{
					string text = response.Content == null
						? ""
						: await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						throw new WebRequestException(
							string.Format(CultureInfo.InvariantCulture, "{0} {1} failed: {2} {3}",
								method, request.RequestUri, (int)response.StatusCode, response.ReasonPhrase),
							response.StatusCode, text);
					if (string.IsNullOrWhiteSpace(text))
						return null;
					using (var reader = new JsonTextReader(new StringReader(text)))
					{
						reader.DateParseHandling = DateParseHandling.None;
						reader.FloatParseHandling = FloatParseHandling.Decimal;
						return JToken.ReadFrom(reader);
					}
				}
			}
		}

		/// <summary>Removes the {"@odata.context":..., "value": ...} wrapper, if there is one.</summary>
		internal static JToken Unwrap(JToken token)
		{
			var obj = token as JObject;
			if (obj != null && obj["value"] != null
				&& obj.Properties().All(p => p.Name == "value" || p.Name.StartsWith("@", StringComparison.Ordinal)))
				return obj["value"];
			return token;
		}

		internal static T ToSingle<T>(JToken token)
		{
			token = token == null ? null : Unwrap(token);
			if (token == null || token.Type == JTokenType.Null)
				return default(T);
			if (token.Type == JTokenType.Array && !IsCollectionType(typeof(T)))
			{
				var first = ((JArray)token).FirstOrDefault();
				return first == null ? default(T) : first.ToObject<T>(Serializer);
			}
			return token.ToObject<T>(Serializer);
		}

		internal static IEnumerable<T> ToEnumerable<T>(JToken token)
		{
			token = token == null ? null : Unwrap(token);
			if (token == null || token.Type == JTokenType.Null)
				return new List<T>();
			if (token.Type == JTokenType.Array)
				return token.ToObject<List<T>>(Serializer);
			return new List<T> { token.ToObject<T>(Serializer) };
		}

		private static bool IsCollectionType(Type type)
		{
			return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
		}

		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
		});

		/// <summary>Name/value pairs of an anonymous (or any) object or a dictionary of arguments.</summary>
		internal static List<KeyValuePair<string, object>> ToArguments(object args)
		{
			var result = new List<KeyValuePair<string, object>>();
			if (args == null)
				return result;
			var dictionary = args as IDictionary<string, object>;
			if (dictionary != null)
			{
				result.AddRange(dictionary);
				return result;
			}
			foreach (var property in args.GetType().GetRuntimeProperties())
			{
				if (property.GetMethod == null || !property.GetMethod.IsPublic || property.GetMethod.IsStatic
					|| property.GetIndexParameters().Length > 0)
					continue;
				result.Add(new KeyValuePair<string, object>(property.Name, property.GetValue(args)));
			}
			return result;
		}

		/// <summary>
		/// "Name(a=lit,b=@p1)?@p1=json": primitives as OData v4 URL literals inline, collections and
		/// complex values as parameter aliases carrying JSON.
		/// </summary>
		internal static string FunctionUrl(string name, object args)
		{
			var inline = new List<string>();
			var aliases = new List<string>();
			foreach (var argument in ToArguments(args))
			{
				string literal;
				if (TryFormatLiteral(argument.Value, out literal))
				{
					inline.Add(argument.Key + "=" + EscapeLiteral(literal));
				}
				else
				{
					string alias = "@p" + (aliases.Count + 1).ToString(CultureInfo.InvariantCulture);
					inline.Add(argument.Key + "=" + alias);
					aliases.Add(alias + "=" + Uri.EscapeDataString(JsonConvert.SerializeObject(argument.Value)));
				}
			}
			string url = name + "(" + string.Join(",", inline) + ")";
			if (aliases.Count > 0)
				url += "?" + string.Join("&", aliases);
			return url;
		}

		/// <summary>OData v4 URL literal of a primitive value; false for collections and complex values.</summary>
		internal static bool TryFormatLiteral(object value, out string literal)
		{
			var inv = CultureInfo.InvariantCulture;
			literal = null;
			switch (value)
			{
				case null: literal = "null"; return true;
				case string s: literal = "'" + s.Replace("'", "''") + "'"; return true;
				case char c: literal = "'" + (c == '\'' ? "''" : c.ToString()) + "'"; return true;
				case bool b: literal = b ? "true" : "false"; return true;
				case Guid g: literal = g.ToString("D"); return true;
				case DateTimeOffset dto: literal = FormatDateTimeOffset(dto); return true;
				case DateTime dt:
					// Local/unspecified times keep their local offset, as the device clock gives them.
					literal = FormatDateTimeOffset(dt.Kind == DateTimeKind.Utc
						? new DateTimeOffset(dt, TimeSpan.Zero)
						: new DateTimeOffset(DateTime.SpecifyKind(dt, DateTimeKind.Local)));
					return true;
				case TimeSpan ts: literal = "duration'" + XmlConvert.ToString(ts) + "'"; return true;
				case float f: literal = FormatFloating(f, f.ToString("R", inv)); return true;
				case double d: literal = FormatFloating(d, d.ToString("R", inv)); return true;
				case decimal m: literal = m.ToString(inv); return true;
				case Enum e: literal = "'" + e.ToString().Replace("'", "''") + "'"; return true;
				case byte[] bytes:
					literal = "binary'" + Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_') + "'";
					return true;
				case IFormattable number when value.GetType().GetTypeInfo().IsPrimitive:
					literal = number.ToString(null, inv); return true;
				default: return false;
			}
		}

		private static string FormatFloating(double value, string text)
		{
			if (double.IsNaN(value)) return "NaN";
			if (double.IsPositiveInfinity(value)) return "INF";
			if (double.IsNegativeInfinity(value)) return "-INF";
			return text;
		}

		private static string FormatDateTimeOffset(DateTimeOffset value)
		{
			return value.Offset == TimeSpan.Zero
				? value.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture)
				: value.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture);
		}

		/// <summary>Percent-escapes a literal for the URL path; quotes and colons stay readable.</summary>
		private static string EscapeLiteral(string literal)
		{
			return Uri.EscapeDataString(literal).Replace("%27", "'").Replace("%3A", ":");
		}
	}

	/// <summary>client.Unbound&lt;T&gt;(): unbound functions and actions of the service root.</summary>
	public class UnboundClient<T> where T : class
	{
		private readonly ODataClient client;
		private string functionName;
		private string actionName;
		private object arguments;

		internal UnboundClient(ODataClient client)
		{
			this.client = client;
		}

		public UnboundClient<T> Function(string functionName)
		{
			this.functionName = functionName;
			this.actionName = null;
			return this;
		}

		public UnboundClient<T> Action(string actionName)
		{
			this.actionName = actionName;
			this.functionName = null;
			return this;
		}

		public UnboundClient<T> Set(object value)
		{
			this.arguments = value;
			return this;
		}

		public async Task<T> ExecuteAsSingleAsync()
		{
			return ODataClient.ToSingle<T>(await ExecuteAsync().ConfigureAwait(false));
		}

		public async Task<IEnumerable<T>> ExecuteAsEnumerableAsync()
		{
			return ODataClient.ToEnumerable<T>(await ExecuteAsync().ConfigureAwait(false));
		}

		private Task<JToken> ExecuteAsync()
		{
			if (functionName != null)
				return client.SendAsync(HttpMethod.Get, ODataClient.FunctionUrl(functionName, arguments), null);
			if (actionName != null)
			{
				var body = new JObject();
				foreach (var argument in ODataClient.ToArguments(arguments))
					body[argument.Key] = argument.Value == null ? JValue.CreateNull() : JToken.FromObject(argument.Value);
				return client.SendAsync(HttpMethod.Post, actionName, body.ToString(Newtonsoft.Json.Formatting.None));
			}
			throw new InvalidOperationException("Call Function(name) or Action(name) before executing");
		}
	}

	/// <summary>client.For&lt;T&gt;(collection): queries of an entity set.</summary>
	public class BoundClient<T> where T : class
	{
		private readonly ODataClient client;
		private readonly string collectionName;

		internal BoundClient(ODataClient client, string collectionName)
		{
			this.client = client;
			this.collectionName = collectionName;
		}

		public async Task<IEnumerable<T>> FindEntriesAsync()
		{
			return ODataClient.ToEnumerable<T>(
				await client.SendAsync(HttpMethod.Get, Uri.EscapeDataString(collectionName), null).ConfigureAwait(false));
		}
	}
}
