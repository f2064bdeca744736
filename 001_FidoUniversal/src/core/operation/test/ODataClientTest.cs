/*
 * Reads the AppConfigurations entity set from an OData service through Simple.OData.Client with a
 * 5000 ms timeout. It blocks until the query completes and publishes each entry's key and value in
 * message.data as dataItems. Basic credentials are added to every outgoing request through the
 * BeforeRequest hook.
 */
using System;

using Xamarin.Forms;
using FidoUniversal.core.operation.show;
using System.Collections.Generic;
using Simple.OData.Client;
using System.Collections.Concurrent;	
using FidoUniversal.domain;
using FidoUniversal.ui;
using System.Threading.Tasks;

namespace FidoUniversal.core.operation.test
{
	public class ODataClientTest : ShowOperation
	{	
		public ODataClientTest(CoreContext context, ViewDescriptor descriptor) : base(context,descriptor,false) {			
		}
	
		protected override bool doExecute ()
		{
			// Result blocks on the async query; a failed request surfaces here as an
			// AggregateException.
			IEnumerable<AppConfiguration> l = GetConfigurations ().Result;
			// When the query returns null this one-slot array is kept, so dataItems holds a single
			// null entry.
			object [] objects = new object [1];
			if (l != null) {
				List<AppConfiguration> configurations = new List<AppConfiguration> ();
				foreach (AppConfiguration item in l)
					configurations.Add (item);
				int index = 0;
				objects = new object [configurations.Count];
				foreach (AppConfiguration item in configurations) {
				
					objects[index] = new {Key = item.ConfigurationKey, Value = item.ConfigurationValue};
					index++;
				}
			}
			message.data = new {dataItems = objects};
	
			return true;
		}

		private async Task<IEnumerable<AppConfiguration>> GetConfigurations ()
		{
			var settings = new ODataClientSettings {
				UrlBase = "http://192.168.100.129:8081/",
				RequestTimeout = TimeSpan.FromMilliseconds (5000)
			};
			// Runs before each request, encoding "user:password" as ISO-8859-1 bytes and Base64 to
			// form the Basic Authorization header.
			settings.BeforeRequest += delegate (System.Net.Http.HttpRequestMessage request)
			{
				string sAuthentication = string.Format ("{0}:{1}", "odatauser", "PASSWORD_PLACEHOLDER");
				var bytes = System.Text.Encoding.GetEncoding ("ISO-8859-1").GetBytes (sAuthentication);
				request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue ("Basic", Convert.ToBase64String (bytes));
			};
			var client = new ODataClient(settings);
			IEnumerable<AppConfiguration> l = await client.For<AppConfiguration>("AppConfigurations").FindEntriesAsync();
			return l;
		}
	}
}
