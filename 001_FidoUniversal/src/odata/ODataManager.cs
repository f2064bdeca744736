/*
 * Talks to a remote OData V4 service. Each public method builds a fresh client from shared
 * settings, calls an unbound server function or action with named parameters, and blocks on the
 * task's Result to return a plain value. The settings are built once in init and hold the base
 * address, a 15-second timeout and a hook that puts a Basic Authorization header on every request.
 * The revision lookup, domain lookup and domain registration catch failures, log them and return
 * null, and the two lookups also set error to 1. The list methods have no catch, so a failed
 * request reaches the caller, while a null result becomes an empty list.
 */
using FidoUniversal.core;
using FidoUniversal.domain;
using FidoUniversal.utility;
using GalviNia.logger;
using GalviNia.utility;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace FidoUniversal.odata
{
    /**
     * Instanciate the OData server as client an provide services method
     */
    public class ODataManager
    {
        /// <summary>
        /// Holds -1 once construction ends and becomes 1 when a revision or domain lookup fails; no
        /// method here resets it.
        /// </summary>
        public int error { get; set; }
        
        private ODataClientSettings SETTINGS;
        private Logger logger;

        public ODataManager()
        {
            init();
            this.error = -1;
        }

        private void init()
        {
            this.logger = new Logger("ODataManager");

            // Makes sure the library's OData V4 adapter is referenced. The settings below read the
            // service address from the FIDO_CLOUD_URI environment variable and fall back to a
            // fixed address when it is unset. TimeSpan(0, 0, 15) means hours, minutes and seconds,
            // so requests time out after 15 seconds.
            Simple.OData.Client.V4Adapter.Reference();
            // setting the ODATA service ULR and Authorisation setting
            SETTINGS = new ODataClientSettings
            {
                BaseUri = new Uri(Environment.GetEnvironmentVariable("FIDO_CLOUD_URI") ?? "http://203.0.113.10/ServiceCloud/"),
                RequestTimeout = new TimeSpan(0, 0, 15)
            };
            // default authentification
            try
            {
                // Runs before each request from any client built with these settings and replaces
                // any Authorization header with a fixed Basic credential.
                SETTINGS.BeforeRequest += delegate (HttpRequestMessage request)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_KEY>");
                };
            } catch (Exception e)
            {
                this.logger.exception(e);
                logger.error("ERROR INITIALIZING ODATA SETTINGS");
                error = 1;
            }
        }

        public Boolean IsServerReachable()
        {
            // The base address is passed as a string, path included, to the device manager's
            // reachability check.
            return XamDeviceManager.Instance.IsServerReachable(SETTINGS.BaseUri.ToString());
        }

        public Revision GetRemoteRevision(String resourceName)
        {
            Revision result = null;
            try {
                // Result blocks the calling thread until the request ends. A failed task throws
                // AggregateException, and the catch below turns it into a null result.
                result = RequestRemoteRevision(resourceName).Result;
            }
            catch (Exception e)
            {
                this.logger.exception(e);
                this.logger.error("ERROR RETRIEVING REVISION FOR RESOURCE {0} ", resourceName);
                result = null;
                error = 1;
            }
            return result;
        }

        private async Task<Revision> RequestRemoteRevision(String resourceName)
        {
            // A new client is made per request, and all of them share SETTINGS and its auth hook.
            ODataClient client = new ODataClient(SETTINGS);

            // Calls the unbound server function GetRevision. The anonymous object's property names
            // become the parameter names, so renaming resourceName changes the request.
            var revision = await client.Unbound<Revision>()
                .Function("GetRevision")
                .Set(new { resourceName = resourceName })
                .ExecuteAsSingleAsync();

            return revision;
        }

        public List<Domain> ListDomainsByNames(String listNames)
        {
            List<Domain> result = new List<Domain>();
            // There is no try here, so a failed request throws AggregateException out of Result to
            // the caller; a null enumerable gives an empty list.
            IEnumerable<Domain> listDomains = RequestListDomainsByNames(listNames).Result;
            if ( listDomains != null) {
                result.AddRange(listDomains);
            }
            return result;
        }

        private async Task<IEnumerable<Domain>> RequestListDomainsByNames(String listNames)
        {
            ODataClient client = new ODataClient(SETTINGS);

            var result = await client.Unbound<Domain>()
                .Function("ListDomainsByNames")
                .Set(new { namesList = listNames })
                .ExecuteAsEnumerableAsync();

            return result;
        }

        public Domain GetDomain(String serial)
        {
            Domain result = null;
            try {
                // Works like GetRemoteRevision: a failure is logged, error becomes 1 and null is
                // returned.
                result = RequestDomain(serial).Result;
            }
            catch (Exception e)
            {
                this.logger.exception(e);
                this.logger.error("ERROR RETRIEVING DOMAIN WITH SERIAL {0} ", serial);
                result = null;
                error = 1;
            }
            return result;
        }

        private async Task<Domain> RequestDomain(String serial)
        {
            ODataClient client = new ODataClient(SETTINGS);

            var result = await client.Unbound<Domain>()
                    .Function("GetDomainBySerial")
                    .Set(new { serialNumber = serial })
                    .ExecuteAsSingleAsync();

            return result;
        }

        public RegisteredDevice RegisterDomain(RegisteredDevice device)
        {
            RegisteredDevice result = null;
            try
            {
                ODataClient client = new ODataClient(SETTINGS);

                // Uses an unbound action rather than a function, with the device as its parameter.
                // A failure is logged and gives null, but unlike the lookups it leaves error
                // unchanged.
                result = client.Unbound<RegisteredDevice>()
                                .Action("RegisterDomain")
                                .Set(new { device = device }).ExecuteAsSingleAsync().Result;
            }
            catch (Exception e)
            {
                this.logger.exception(e);
                this.logger.error("ERROR REGISTERING DOMAIN WITH DEVICE {0} ", device);
                result = null;
            }
            return result;
        }

        public List<AppConfiguration> ListAppConfigurationsByDomain(Nullable<int> domainID)
        {
            List<AppConfiguration> result = new List<AppConfiguration>();
            // Blocks and lets failures propagate like ListDomainsByNames; the nullable domainID is
            // passed unchanged as the request parameter.
            IEnumerable<AppConfiguration> listAppConfigs = RequestListAppConfigurationsByDomain(domainID).Result;
            if (listAppConfigs != null)
            {
                result.AddRange(listAppConfigs);
            }
            return result;
        }

        private async Task<IEnumerable<AppConfiguration>> RequestListAppConfigurationsByDomain(Nullable<int> domainID)
        {
            ODataClient client = new ODataClient(SETTINGS);

            var result = await client.Unbound<AppConfiguration>()
                .Function("ListAppConfigurationsByDomain")
                .Set(new { domainID = domainID })
                .ExecuteAsEnumerableAsync();

            return result;
        }

        public List<Firmware> ListFirmwaresByDomain(Nullable<int> domainID)
        {
            List<Firmware> result = new List<Firmware>();
            // Same blocking pattern as the other list methods, keyed by the nullable domainID.
            IEnumerable<Firmware> listFirmwares = RequestListFirmwaresByDomain(domainID).Result;
            if (listFirmwares != null)
            {
                result.AddRange(listFirmwares);
            }
            return result;
        }

        private async Task<IEnumerable<Firmware>> RequestListFirmwaresByDomain(Nullable<int> domainID)
        {
            ODataClient client = new ODataClient(SETTINGS);

            var result = await client.Unbound<Firmware>()
                .Function("ListFirmwaresByDomain")
                .Set(new { domainID = domainID })
                .ExecuteAsEnumerableAsync();

            return result;
        }

        public List<MobileProvider> ListMobileProviders()
        {
            List<MobileProvider> result = new List<MobileProvider>();
            IEnumerable<MobileProvider> listMobileProviders = RequestListMobileProviders().Result;
            if (listMobileProviders != null)
            {
                result.AddRange(listMobileProviders);
            }
            return result;
        }

        private async Task<IEnumerable<MobileProvider>> RequestListMobileProviders()
        {
            ODataClient client = new ODataClient(SETTINGS);

            // This function takes no parameters, so no Set call is made.
            var result = await client.Unbound<MobileProvider>()
                .Function("ListMobileProviders")
                .ExecuteAsEnumerableAsync();

            return result;
        }
    } 
}
