/*
 * Serves per-component settings (service, core, gateway, assistant, importer) from a properties
 * file read through the FilePropertiesExt base. Each getter fills a key template's %s with the
 * component name through getKey, then reads it with a typed base helper that takes a default. Many
 * assistant SMTP getters first try their own key and then fall back to the shared SmtpParameters
 * object, looked up by the assistant's SmtpIdentifier key. SmtpParameters is not read from the
 * file, so it must be assigned before any getter that reaches it. GalviNiaPolicyDefault covers the
 * case with no file: it overrides exist, execute and getValue, and hardcodes two service values.
 */
using System;
using System.Collections.Generic;
using TorneLor.domain;
using TorneLor.matcher;
using GalviNia.message;
using GalviNia.utility;

/// <summary>
/// Dati dei vari servizi
/// </summary>
namespace GalviNia.io
{
	/// <summary>
	/// Passes the file name GALVINIA_POLICY and false to the FilePropertiesExt constructor. All
	/// reads go through the base class helpers (getStringKey, getIntegerKey, getBooleanKey,
	/// getDateKey, getDirectoryKey, getStringListKey, getArrayStringMatcher, isInKey).
	/// </summary>
	public class GalviNiaPolicy : FilePropertiesExt
	{
		/// <summary>
		///  file di configurazione
		/// </summary>
		private const string GALVINIA_POLICY = "GalviNiaPolicy.properties";

		/// <summary>
		/// %s = service
		/// </summary>
		private const string KEY_SERVICE_CONTEXT_CONTEXT_PATH = "ServiceContext.%s.ContextPath";

		/// <summary>
		/// %s = service
		/// </summary>
		private const string KEY_SERVICE_CONTEXT_CORE_HOSTNAME = "ServiceContext.%s.CoreHostname";

		/// <summary>
		/// %s = service
		/// </summary>
		private const string KEY_SERVICE_CONTEXT_CORE_PORT = "ServiceContext.%s.CorePort";

		/// <summary>
		/// %s = core
		/// </summary>
		private const string KEY_CORE_CONTEXT_SERVER_PORT = "CoreContext.%s.ServerPort";

		/// <summary>
		/// %s = core
		/// </summary>
		private const string KEY_CORE_CONTEXT_ONLY_LOCALHOST = "CoreContext.%s.OnlyLocalhost";

		/// <summary>
		/// %s = core
		/// </summary>
		private const string KEY_CORE_CONTEXT_MAX_THREADS = "CoreContext.%s.MaxThreads";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_COM_SERVER_PORT = "GatewayCOM.%s.ServerPort";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_COM_COM_PORT = "GatewayCOM.%s.ComPort";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_GPRS_MAX_DEVICES = "GatewayGPRS.%s.MaxDevices";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_GPRS_MAX_THREADS = "GatewayGPRS.%s.MaxThreads";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_GPRS_SERVER_PORT = "GatewayGPRS.%s.ServerPort";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_GPRS_DEVICE_PORT = "GatewayGPRS.%s.DevicePort";

		/// <summary>
		/// %s = gateway
		/// </summary>
		private const string KEY_GATEWAY_START_REPORT_REQUEST_DATE = "GatewayGPRS.%s.StartReportRequestDate";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_AUTHENTICATION_DOMAIN = "ElrarexAssistant.%s.Authentication.Domain";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_AUTHENTICATION_USERNAME = "ElrarexAssistant.%s.Authentication.Username";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_AUTHENTICATION_PASSWORD = "ElrarexAssistant.%s.Authentication.Password";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_AUTHENTICATION_LANGUAGE = "ElrarexAssistant.%s.Authentication.Language";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_SMTP_HOSTNAME = "ElrarexAssistant.%s.Smtp.SmtpHostname";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_SMTP_USERNAME = "ElrarexAssistant.%s.Smtp.AuthenticationUsername";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_SMTP_PASSWORD = "ElrarexAssistant.%s.Smtp.AuthenticationPassword";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_SMTP_SENDER = "ElrarexAssistant.%s.Smtp.Sender";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_ETHERNET_ASSISTANT_SERVER_PORT = "ElrarexAssistant.%s.EthernetAssistant.ServerPort";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_ETHERNET_ASSISTANT_RECEIVERS = "ElrarexAssistant.%s.EthernetAssistant.Receivers";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_FIDO_INCLUDE_ZONES = "ElrarexAssistant.%s.FidoIncludeZones";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_FIDO_INCLUDE_MANAGERS = "ElrarexAssistant.%s.FidoIncludeManagers";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_FIDO_INCLUDE_PLANTS = "ElrarexAssistant.%s.FidoIncludePlants";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_FIDO_EXCLUDE_ZONES = "ElrarexAssistant.%s.FidoExcludeZones";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_FIDO_EXCLUDE_MANAGERS = "ElrarexAssistant.%s.FidoExcludeManagers";

		/// <summary>
		/// %s = assistant
		/// </summary>
		private const string KEY_ELRAREX_ASSISTANT_FIDO_EXCLUDE_PLANTS = "ElrarexAssistant.%s.FidoExcludePlants";

		/// <summary>
		/// speciale, non nel file di configurazione
		/// </summary>
		private SmtpParameters smtpParameters = null;

		/// <summary>
		/// The base constructor runs first with the file name. execute is then called from this
		/// constructor, so the object is ready to answer getters as soon as it exists.
		/// </summary>
		public GalviNiaPolicy() : base(GALVINIA_POLICY, false)
		{
			// execute is virtual, so a subclass override runs here even though the subclass
			// constructor body has not run yet. The bool it returns is ignored, so a failed load
			// is not reported by the constructor.
			execute();
		}

		/// <summary>
		/// %s = assistant
		/// </summary>
		public virtual string ElrarexAssistantSearchManager
		{
			get
			{
				// Unlike the other getters, the template goes to getStringKey unchanged, without
				// getKey, and with no explicit default.
				return getStringKey("ElrarexAssistant.%s.SearchManager");
			}
		}

		/// <summary>
		/// Must be assigned before calling any assistant getter that consults smtpParameters.
		/// hasElrarexAssistantSmtpAuthentication, isElrarexAssistantSendPowerSms,
		/// hasElrarexAssistantSmtpActive and getElrarexAssistantSmtpReviewPrefix call it every
		/// time, so a null value throws a NullReferenceException there. The string and list getters
		/// only call it when their own key is null or empty.
		/// </summary>
		public virtual SmtpParameters SmtpParameters
		{
			get
			{
				return this.smtpParameters;
			}
			set
			{
				this.smtpParameters = value;
			}
		}

		/// <summary>
		/// Builds the concrete key name used by every getter that takes a component name. A null
		/// name is replaced by an empty string before formatting.
		/// </summary>
		protected internal virtual string getKey(string key, object parameters)
		{
			if (parameters == null)
			{
				parameters = "";
			}
			// The single name is wrapped in a one-element array because getKeyName takes an array
			// of format arguments.
			string retVal = getKeyName(key, new object[] { parameters });
			// The null check keeps Replace from running on a null key name.
			if (retVal != null)
			{
				// Collapses the doubled dot left when %s is filled with an empty name. Example:
				// "ServiceContext.%s.CorePort" with "" gives "ServiceContext..CorePort", which
				// becomes "ServiceContext.CorePort", so a null or empty name reads a global key.
				// String.Replace scans left to right, so three dots in a row end up as two.
				retVal = retVal.Replace("..", ".");
			}
			return retVal;
		}

		/// <summary>
		/// GalviNiaCore 
		/// </summary>
		public virtual string getServiceContextContextPath(string service)
		{
			// Falls back to the fixed directory "C:\mivavan\GalviNia\" when the key is absent.
			// GalviNiaPolicyDefault overrides this method with a relative path.
			return getDirectoryKey(getKey(KEY_SERVICE_CONTEXT_CONTEXT_PATH, service), "C:\\mivavan\\GalviNia\\");
		}

		public virtual string getServiceContextCoreHostname(string service)
		{
			// Defaults to "localhost". The matching port getter defaults to 2222, the same default
			// as getCoreContextServerPort.
			return getStringKey(getKey(KEY_SERVICE_CONTEXT_CORE_HOSTNAME, service), "localhost");
		}

		public virtual int getServiceContextCorePort(string service)
		{
			return getIntegerKey(getKey(KEY_SERVICE_CONTEXT_CORE_PORT, service), 2222);
		}

		/// <summary>
		/// GalviNiaCore.Ethernet_NNN.EnableTimeout
		/// </summary>
		public virtual bool isServiceContextEnableTimeout(string service)
		{
			// Defaults to true, so the timeout stays enabled unless the file sets it to false.
			return getBooleanKey(getKey("ServiceContext.%s.EnableTimeout", service), true);
		}

		/// <summary>
		/// GalviNiaCore.Ethernet_NNN.ConsoleDebug
		/// </summary>
		public virtual bool isServiceContextConsoleDebug(string service)
		{
			// Defaults to true here and is forced to true in GalviNiaPolicyDefault.
			return getBooleanKey(getKey("ServiceContext.%s.ConsoleDebug", service), true);
		}

		/// <summary>
		/// GalviNiaCore.Ethernet_NNN.EthernetTimeout
		/// </summary>
		public virtual int getServiceContextEthernetTimeout(string service)
		{
			// Defaults to 5123 when the service has no EthernetTimeout key.
			return getIntegerKey(getKey("ServiceContext.%s.EthernetTimeout", service), 5123);
		}

		/// <summary>
		/// GalviNiaCore.Ethernet_NNN.LogTimeoutExceeded
		/// </summary>
		public virtual int getServiceContextLogTimeoutExceeded(string service)
		{
			// Returns -1 when the key is absent. Callers receive that value unchanged.
			return getIntegerKey(getKey("ServiceContext.%s.LogTimeoutExceeded", service), -1);
		}

		/// <summary>
		/// GalviNiaCore
		/// </summary>
		public virtual int getCoreContextServerPort(string core)
		{
			return getIntegerKey(getKey(KEY_CORE_CONTEXT_SERVER_PORT, core), 2222);
		}

		/// <summary>
		/// GalviNiaCore
		/// </summary>
		public virtual bool getCoreContextOnlyLocalhost(string core)
		{
			// Defaults to false.
			return getBooleanKey(getKey(KEY_CORE_CONTEXT_ONLY_LOCALHOST, core), false);
		}

		/// <summary>
		/// GalviNiaCore
		/// </summary>
		public virtual int getCoreContextMaxThreads(string core)
		{
			// Returns -1 when the key is absent.
			return getIntegerKey(getKey(KEY_CORE_CONTEXT_MAX_THREADS, core), -1);
		}

		/// <summary>
		/// GalviNiaCore
		/// </summary>
		public virtual string getCoreContextAssistantHostname(string core)
		{
			// Used together with getCoreContextAssistantPort; the two default to "localhost" and
			// 40004.
			return getStringKey(getKey("CoreContext.%s.AssistantHostname", core), "localhost");
		}

		/// <summary>
		/// GalviNiaCore
		/// </summary>
		public virtual int getCoreContextAssistantPort(string core)
		{
			return getIntegerKey(getKey("CoreContext.%s.AssistantPort", core), 40004);
		}

		/// <summary>
		/// ElrarexGatewayCOM 
		/// </summary>
		public virtual int getGatewayComServerPort(string gateway)
		{
			// The COM and GSM gateway getters return -1 for a missing port and null for a missing
			// COM port name. Callers have to handle both values.
			return getIntegerKey(getKey(KEY_GATEWAY_COM_SERVER_PORT, gateway), -1);
		}

		/// <summary>
		/// ElrarexGatewayCOM 
		/// </summary>
		public virtual string getGatewayComComPort(string gateway)
		{
			return getStringKey(getKey(KEY_GATEWAY_COM_COM_PORT, gateway), null);
		}

		/// <summary>
		/// ElrarexGatewayGSM 
		/// </summary>
		public virtual int getGatewayGsmServerPort(string gateway)
		{
			return getIntegerKey(getKey("GatewayGSM.%s.ServerPort", gateway), -1);
		}

		/// <summary>
		/// ElrarexGatewayGSM 
		/// </summary>
		public virtual string getGatewayGsmComPort(string gateway)
		{
			return getStringKey(getKey("GatewayGSM.%s.ComPort", gateway), null);
		}

		/// <summary>
		/// ElrarexGatewayGPRS 
		/// </summary>
		public virtual int getGatewayGprsMaxThreads(string gateway)
		{
			// Each GPRS getter defaults to -1 when its key is absent.
			return getIntegerKey(getKey(KEY_GATEWAY_GPRS_MAX_THREADS, gateway), -1);
		}

		/// <summary>
		/// ElrarexGatewayGPRS 
		/// </summary>
		public virtual int getGatewayGprsMaxDevices(string gateway)
		{
			return getIntegerKey(getKey(KEY_GATEWAY_GPRS_MAX_DEVICES, gateway), -1);
		}

		/// <summary>
		/// ElrarexGatewayGPRS 
		/// </summary>
		public virtual int getGatewayGprsServerPort(string gateway)
		{
			return getIntegerKey(getKey(KEY_GATEWAY_GPRS_SERVER_PORT, gateway), -1);
		}

		/// <summary>
		/// ElrarexGatewayGPRS 
		/// </summary>
		public virtual int getGatewayGprsDevicePort(string gateway)
		{
			return getIntegerKey(getKey(KEY_GATEWAY_GPRS_DEVICE_PORT, gateway), -1);
		}

		/// <summary>
		/// ElrarexGatewayGPRS 
		/// </summary>
		public virtual DateTime getStartReportRequestDate(string gateway)
		{
			// Reads the date with a null default, and the result is returned as a non-nullable
			// DateTime.
			return getDateKey(getKey(KEY_GATEWAY_START_REPORT_REQUEST_DATE, gateway), null);
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantAuthenticationDomain(string assistant)
		{
			// The four authentication getters all default to null when the assistant has no
			// matching key.
			return getStringKey(getKey(KEY_ELRAREX_ASSISTANT_AUTHENTICATION_DOMAIN, assistant), null);
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantAuthenticationUsername(string assistant)
		{
			return getStringKey(getKey(KEY_ELRAREX_ASSISTANT_AUTHENTICATION_USERNAME, assistant), null);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual string getElrarexAssistantAuthenticationPassword(string assistant)
		{
			return getStringKey(getKey(KEY_ELRAREX_ASSISTANT_AUTHENTICATION_PASSWORD, assistant), null);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual string getElrarexAssistantAuthenticationLanguage(string assistant)
		{
			return getStringKey(getKey(KEY_ELRAREX_ASSISTANT_AUTHENTICATION_LANGUAGE, assistant), null);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual string getElrarexAssistantSmtpHostname(string assistant)
		{
			// The assistant's own SmtpHostname key is read first.
			string retVal = getStringKey(getKey(KEY_ELRAREX_ASSISTANT_SMTP_HOSTNAME, assistant), null);
			// A null or empty value both count as unset, so an empty entry in the file still
			// triggers the fallback.
			if (retVal == null || retVal.Length == 0)
			{
				// The SmtpIdentifier key picks which entry of smtpParameters to use. It may be
				// null if the assistant has none, and is passed on as is.
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				// Example: with no Smtp.SmtpHostname key but SmtpIdentifier=X, the hostname comes
				// from smtpParameters.getHostname("X").
				retVal = smtpParameters.getHostname(identifier);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual bool hasElrarexAssistantSmtpAuthentication(string assistant)
		{
			string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
			// Reverses the string getters' order: the value from smtpParameters is used as the
			// default, so the file key overrides it whenever present. smtpParameters is consulted
			// even when that key exists.
			bool defaultValue = smtpParameters.isAuthentication(identifier);
			return getBooleanKey(getKey("ElrarexAssistant.%s.Smtp.UseAuthentication", assistant), defaultValue);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual bool isElrarexAssistantSendPowerSms(string assistant)
		{
			string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
			// Same pattern: the SendPowerSms key in the file wins, and otherwise the
			// smtpParameters value for the identifier is used.
			bool defaultValue = smtpParameters.isSendPowerSms(identifier);
			return getBooleanKey(getKey("ElrarexAssistant.%s.Smtp.SendPowerSms", assistant), defaultValue);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual bool hasElrarexAssistantSmtpActive(string assistant)
		{
			string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
			// Same pattern: the Smtp.Active key in the file overrides the smtpParameters value for
			// the identifier.
			bool defaultValue = smtpParameters.isActive(identifier);
			return getBooleanKey(getKey("ElrarexAssistant.%s.Smtp.Active", assistant), defaultValue);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual bool isElrarexAssistantChangePointControlOnInstallation(string assistant)
		{
			// Both Review flags default to false.
			return getBooleanKey(getKey("ElrarexAssistant.%s.Review.ChangePointControlOnInstallation", assistant), false);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual bool isElrarexAssistantChangePointPbtOnInstallation(string assistant)
		{
			return getBooleanKey(getKey("ElrarexAssistant.%s.Review.ChangePointPbtOnInstallation", assistant), false);
		}

		public virtual int getElrarexAssistantModemAssistantFakeSms(string assistant)
		{
			// Defaults to 0 when the key is absent.
			return getIntegerKey(getKey("ElrarexAssistant.%s.ModemAssistant.FakeSms", assistant), 0);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual string getElrarexAssistantSmtpUsername(string assistant)
		{
			// Same two-step lookup as the hostname: the file key first, and smtpParameters by
			// SmtpIdentifier only when the key is null or empty.
			string retVal = getStringKey(getKey(KEY_ELRAREX_ASSISTANT_SMTP_USERNAME, assistant), null);
			if (retVal == null || retVal.Length == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getUsername(identifier);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantSmtpPassword(string assistant)
		{
			// Same two-step lookup: the file's AuthenticationPassword key first, then the
			// smtpParameters entry for the identifier.
			string retVal = getStringKey(getKey(KEY_ELRAREX_ASSISTANT_SMTP_PASSWORD, assistant), null);
			if (retVal == null || retVal.Length == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getPassword(identifier);
			}
			return retVal;
		}

		public virtual string getElrarexAssistantSmtpAlertPrefix(string assistant)
		{
			// Same two-step lookup for the alert prefix: the file key first, then smtpParameters.
			string retVal = getStringKey(getKey("ElrarexAssistant.%s.Smtp.AlertPrefix", assistant), null);
			if (retVal == null || retVal.Length == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getAlertPrefix(identifier);
			}
			return retVal;
		}

		public virtual string getElrarexAssistantSmtpMonitorPrefix(string assistant)
		{
			// Same two-step lookup for the monitor prefix: the file key first, then
			// smtpParameters.
			string retVal = getStringKey(getKey("ElrarexAssistant.%s.Smtp.MonitorPrefix", assistant), null);
			if (retVal == null || retVal.Length == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getMonitorPrefix(identifier);
			}
			return retVal;
		}

		public virtual string getElrarexAssistantSmtpReviewPrefix(string assistant)
		{
			// The order is reversed here: the identifier is resolved first and smtpParameters is
			// asked before the file.
			string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
			// A non-empty review prefix from smtpParameters wins over the assistant's
			// Smtp.ReviewPrefix key.
			string retVal = smtpParameters.getReviewPrefix(identifier);
			if (retVal == null || retVal.Length == 0)
			{
				// The file key is read only when smtpParameters gives null or empty, and its own
				// default is null.
				retVal = getStringKey(getKey("ElrarexAssistant.%s.Smtp.ReviewPrefix", assistant), null);
			}
			return retVal;
		}

		public virtual string getElrarexAssistantSmtpStatusPrefix(string assistant)
		{
			// Back to the file-first order: the assistant's StatusPrefix key, then smtpParameters.
			string retVal = getStringKey(getKey("ElrarexAssistant.%s.Smtp.StatusPrefix", assistant), null);
			if (retVal == null || retVal.Length == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getStatusPrefix(identifier);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantSmtpSender(string assistant)
		{
			// Same file-first lookup for the sender address.
			string retVal = getStringKey(getKey(KEY_ELRAREX_ASSISTANT_SMTP_SENDER, assistant), null);
			if (retVal == null || retVal.Length == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getSender(identifier);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantModemAssistantComPort(string assistant)
		{
			// The ModemAssitant key is read first. The ModemAssistant key is tried only when the
			// first returns null.
			string retVal = getStringKey(getKey("ElrarexAssistant.%s.ModemAssitant.ComPort", assistant), null);
			// Only null triggers the second key, so an empty ModemAssitant value stops the
			// fallback, unlike the SMTP getters.
			if (retVal == null)
			{
				retVal = getStringKey(getKey("ElrarexAssistant.%s.ModemAssistant.ComPort", assistant), null);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantModemAssistantSmsc(string assistant)
		{
			// Uses getSmscKey instead of getStringKey, with the same two-key order as the COM
			// port.
			string retVal = getSmscKey(getKey("ElrarexAssistant.%s.ModemAssitant.SMSC", assistant), null);
			if (retVal == null)
			{
				retVal = getSmscKey(getKey("ElrarexAssistant.%s.ModemAssistant.SMSC", assistant), null);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual int getElrarexAssistantModemAssistantServerSmsPort(string assistant)
		{
			// -1 is both the default and the trigger for the second key.
			int retVal = getIntegerKey(getKey("ElrarexAssistant.%s.ModemAssitant.ServerSmsPort", assistant), -1);
			// An explicit -1 in the ModemAssitant key also causes the ModemAssistant key to be
			// read.
			if (retVal == -1)
			{
				retVal = getIntegerKey(getKey("ElrarexAssistant.%s.ModemAssistant.ServerSmsPort", assistant), -1);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual string getElrarexAssistantModemAssistantCountryPhonePrefix(string assistant)
		{
			// Only the ModemAssitant spelling is read here, with no second key.
			return getStringKey(getKey("ElrarexAssistant.%s.ModemAssitant.CountryPhonePrefix", assistant), null);
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual int getElrarexAssistantModemAssistantNetworkTimeout(string assistant)
		{
			// Only the ModemAssistant spelling is read here, with a default of 0.
			return getIntegerKey(getKey("ElrarexAssistant.%s.ModemAssistant.NetworkTimeout", assistant), 0);
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual IMessageUtility getElrarexAssistantModemAssistantDefaultJNI(string assistant)
		{
			// The DefaultJNI text, or null when the key is absent, is handed to
			// MessageUtilityFactory.getMessageUtilityByText, which chooses the IMessageUtility.
			return MessageUtilityFactory.getMessageUtilityByText(getStringKey(getKey("ElrarexAssistant.%s.ModemAssistant.DefaultJNI", assistant), null));
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual IList<string> getElrarexAssistantAssistanceReceivers(string assistant)
		{
			// A list from the file takes precedence. A null or empty list falls back to
			// smtpParameters.getReceiversA for the identifier.
			IList<string> retVal = getStringListKey(getKey("ElrarexAssistant.%s.AssistanceReceivers", assistant));
			if (retVal == null || retVal.Count == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getReceiversA(identifier);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant 
		/// </summary>
		public virtual IList<string> getElrarexAssistantCoordinatorReceivers(string assistant)
		{
			// Same fallback, but to getReceiversCc for the coordinator list.
			IList<string> retVal = getStringListKey(getKey("ElrarexAssistant.%s.CoordinatorReceivers", assistant));
			if (retVal == null || retVal.Count == 0)
			{
				string identifier = getStringKey(getKey("ElrarexAssistant.%s.SmtpIdentifier", assistant), null);
				retVal = smtpParameters.getReceiversCc(identifier);
			}
			return retVal;
		}

		/// <summary>
		/// ElrarexAssistant.EthernetAssistant
		/// </summary>
		public virtual int getElrarexAssistantEthernetAssistantServerPort(string assistant)
		{
			return getIntegerKey(getKey(KEY_ELRAREX_ASSISTANT_ETHERNET_ASSISTANT_SERVER_PORT, assistant), -1);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual ArrayStringMatcher getElrarexAssistantFidoIncludeZones(string assistant)
		{
			// The six Fido getters each build an ArrayStringMatcher from one include or exclude
			// key of the assistant. They have no default argument.
			return getArrayStringMatcher(getKey(KEY_ELRAREX_ASSISTANT_FIDO_INCLUDE_ZONES, assistant));
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual ArrayStringMatcher getElrarexAssistantFidoIncludeManagers(string assistant)
		{
			return getArrayStringMatcher(getKey(KEY_ELRAREX_ASSISTANT_FIDO_INCLUDE_MANAGERS, assistant));
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual ArrayStringMatcher getElrarexAssistantFidoIncludePlants(string assistant)
		{
			return getArrayStringMatcher(getKey(KEY_ELRAREX_ASSISTANT_FIDO_INCLUDE_PLANTS, assistant));
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual ArrayStringMatcher getElrarexAssistantFidoExcludeZones(string assistant)
		{
			return getArrayStringMatcher(getKey(KEY_ELRAREX_ASSISTANT_FIDO_EXCLUDE_ZONES, assistant));
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual ArrayStringMatcher getElrarexAssistantFidoExcludeManagers(string assistant)
		{
			return getArrayStringMatcher(getKey(KEY_ELRAREX_ASSISTANT_FIDO_EXCLUDE_MANAGERS, assistant));
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual ArrayStringMatcher getElrarexAssistantFidoExcludePlants(string assistant)
		{
			return getArrayStringMatcher(getKey(KEY_ELRAREX_ASSISTANT_FIDO_EXCLUDE_PLANTS, assistant));
		}

		/// <summary>
		///  ElrarexAssistant
		/// </summary>
		public virtual string getElrarexAssistantImportDirectory(string assistant)
		{
			// Falls back to "C:\" when the Import.Directory key is absent.
			return getDirectoryKey(getKey("ElrarexAssistant.%s.Import.Directory", assistant), "C:\\");
		}

		public virtual bool isElrarexAssistantPressureServiceActive(string assistant)
		{
			// The PressureService flag defaults to false, and its domain and credential getters
			// default to null.
			return getBooleanKey(getKey("ElrarexAssistant.%s.PressureService.Active", assistant), false);
		}

		public virtual string getElrarexAssistantPressureServiceDomain(string assistant)
		{
			return getStringKey(getKey("ElrarexAssistant.%s.PressureService.Domain", assistant), null);
		}

		public virtual string getElrarexAssistantPressureServiceUsername(string assistant)
		{
			return getStringKey(getKey("ElrarexAssistant.%s.PressureService.Username", assistant), null);
		}

		public virtual string getElrarexAssistantPressureServicePassword(string assistant)
		{
			return getStringKey(getKey("ElrarexAssistant.%s.PressureService.Password", assistant), null);
		}

		/// <summary>
		/// ElrarexAssistant
		/// </summary>
		public virtual int getElrarexAssistantMeasureMaxResult(string assistant)
		{
			// Returns -1 when Measure.MaxResult is absent.
			return getIntegerKey(getKey("ElrarexAssistant.%s.Measure.MaxResult", assistant), -1);
		}

		public virtual string getImporterDomain(string importer)
		{
			// The Importer getters use the "Importer.%s" prefix. With a null or empty importer
			// name, getKey reads the global "Importer." keys.
			return getStringKey(getKey("Importer.%s.Domain", importer), null);
		}

		public virtual string getImporterUsername(string importer)
		{
			return getStringKey(getKey("Importer.%s.Username", importer), null);
		}

		public virtual string getImporterPassword(string importer)
		{
			return getStringKey(getKey("Importer.%s.Password", importer), null);
		}

		public virtual string getImporterLanguage(string importer)
		{
			return getStringKey(getKey("Importer.%s.Language", importer), null);
		}

		public virtual bool isImporterEnable(string importer, int? deviceID)
		{
			// With no device id the importer is disabled before any key is read.
			if (deviceID == null)
			{
				// nessun device impostato
				return false;
			}
			string key = getKey("Importer.%s.ExcludeDeviceID", importer);
			// The device is first rejected if isInKey finds its id in ExcludeDeviceID. The false
			// argument is isInKey's own default.
			bool retVal = !isInKey(key, deviceID.ToString(), false);
			if (retVal)
			{
				// quelli permessi
				key = getKey("Importer.%s.OnlyDeviceID", importer);
				// Reading with a default of "" makes a missing OnlyDeviceID key behave like a
				// blank one, meaning no allow-list.
				string o = getStringKey(key, "");
				// The allow-list applies only when the value has non-blank text after Trim.
				if (o != null && o.Trim().Length > 0)
				{
					// se ci sono solo quelli
					retVal = isInKey(key, deviceID.ToString(), false);
				}
			}
			// Example: device 5 is found in ExcludeDeviceID, so the result is false. Device 3 with
			// OnlyDeviceID set is true only if isInKey finds 3 there. Device 7 with OnlyDeviceID
			// blank is true.
			return retVal;
		}

		public virtual string getImporterSearchManager(string importer)
		{
			// Defaults to "" rather than null, unlike most string getters in this class.
			return getStringKey(getKey("Importer.%s.SearchManager", importer), "");
		}

		public virtual bool hasImporterOnlyActiveDevice(string importer)
		{
			// Both OnlyActiveDevice and IncludeManualMeasure default to true.
			return getBooleanKey(getKey("Importer.%s.OnlyActiveDevice", importer), true);
		}

		public virtual bool isImporterIncludeManualMeasure(string importer)
		{
			return getBooleanKey(getKey("Importer.%s.IncludeManualMeasure", importer), true);
		}

		/// <summary>
		/// non elabora il rapporto se tutte le misurazioni devono essere scartate dalla commonizzazione. per avere meno avvisi.
		/// </summary>
		public virtual bool isImporterNoReportIfCommon(string importer)
		{
			return getBooleanKey(getKey("Importer.%s.NoReportIfCommon", importer), false);
		}

		/// <summary>
		/// importa lo storico del device
		/// </summary>
		public virtual bool isImporterImportDeviceHistory(string importer)
		{
			return getBooleanKey(getKey("Importer.%s.ImportDeviceHistory", importer), false);
		}

		/// <summary>
		/// Data minima di importazione. Se si mette null non memorizza la data!.
		/// </summary>
		public virtual DateTime getImporterMinImportDate(string importer)
		{
			// Same date read as getStartReportRequestDate: a null default and a non-nullable
			// DateTime result.
			return getDateKey(getKey("Importer.%s.MinImportDate", importer), null);
		}

		/// <summary>
		/// Applica il fix dei valori nulli sequenziali.
		/// </summary>
		public virtual bool isImporterFixZeroValues(string importer)
		{
			return getBooleanKey(getKey("Importer.%s.FixZeroValues", importer), false);
		}

		/// <summary>
		/// Soglia applicata sul fix dei valori nulli sequenziali. Entro questa soglia dal gruppo di valori nulli, il valore viene spostato sullo zero.
		/// </summary>
		public virtual double getImporterZeroSpikeThreshold(string importer)
		{
			// Defaults to 0.1 when the key is absent.
			return getDoubleKey(getKey("Importer.%s.ZeroSpikeThreshold", importer), 0.1);
		}

		/// <summary>
		/// gestisce lo storico delle interruzioni.
		/// </summary>
		public virtual bool isImporterSaveExtendedOnOffReport(string importer)
		{
			return getBooleanKey(getKey("Importer.%s.SaveExtendedOnOffReport", importer), false);
		}

		/// <summary>
		/// array separato da virgola con le misure da non rielaborare con i report 
		/// </summary>
		public virtual ArrayStringMatcher getImporterExcludeReportReprocessMeasureUnit(string importer)
		{
			// No default argument is passed; the matcher comes straight from the key's value.
			return getArrayStringMatcher(getKey("Importer.%s.ExcludeReportReprocessMeasureUnit", importer));
		}

		public virtual string getImporterSmtpIdentifier(string importer)
		{
			return getStringKey(getKey("Importer.%s.SmtpIdentifier", importer), null);
		}

		public virtual int getImporterAcceptPort(string importer)
		{
			// Defaults to port 49999.
			return getIntegerKey(getKey("Importer.%s.AcceptPort", importer), 49999);
		}

		/// <summary>
		/// Fissa il numero massimo di mesi andando a ritroso dalla data corrente
		/// del timestamp da elaborare, dopodiche' verrano etichettati come dati scaduti 
		/// i log che non saranno eleborati. Valore in mesi
		/// </summary>
		public virtual int getExpiredLogsMaxMonths(string importer)
		{
			// Defaults to 5 months.
			return getIntegerKey(getKey("Importer.%s.ExpiredLogsMaxMonths", importer), 5);
		}
	}


	/// <summary>
	/// Dati dei vari servizi - quando non c'è il file di configurazione
	/// </summary>
	public class GalviNiaPolicyDefault : GalviNiaPolicy
	{
		/// <summary>
		/// Runs the GalviNiaPolicy constructor, which calls execute; through virtual dispatch that
		/// call reaches this class's execute.
		/// </summary>
		public GalviNiaPolicyDefault() : base()
		{
		}
		
		/// <summary>
		/// Always reports that the configuration exists, so callers checking exist() accept this
		/// object.
		/// </summary>
		public override bool exist()
		{
			return true;
		}
		
		/// <summary>
		/// Always returns true without any other work. Because it runs from the base constructor,
		/// that call is overridden too.
		/// </summary>
		public override bool execute()
		{
			return true;
		}
		
		/// <summary>
		/// Returns the caller's default for every key, ignoring the key name.
		/// </summary>
		protected override string getValue(string key, string defaultvalue)
		{
			return defaultvalue;
		}
		
		public override string getServiceContextContextPath(string service)
		{
			// Returns a relative path made of "GalviNia" plus AFile.separator, ignoring the
			// service name and the base default "C:\mivavan\GalviNia\".
			return "GalviNia" + TorneLor.io.AFile.separator;
		}
		
		public override bool isServiceContextConsoleDebug(string service)
		{
			// Always true, whatever the service; this matches the base default.
			return true;
		}
	}
}
