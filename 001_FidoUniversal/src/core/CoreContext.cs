/*
 * Holds the application's single shared state: the selected domain with its database, file system
 * and configuration, the logged-in user, the current language, the action in progress and the
 * database log listener. Login, whether typed or remembered, selects a domain first and then
 * checks the user against that domain's database. On success it notifies the web view of the
 * language and reloads views if the configuration's modes changed. Remembered logins live in
 * Xamarin.Forms application properties. Starting an action builds a ReviewAction and stores it at
 * once in the domain database, so a domain must be selected before actions begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviNia.logger;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.db;
using FidoUniversal.odata;
using FidoUniversal.ui;
using FidoUniversal.jsLayer;
using FidoUniversal.core.device;

namespace FidoUniversal.core
{
	public class CoreContext
	{

        public const string VERSION = "4.0.0";

		/// <summary>
		/// Created by getInstance on its first call and reused afterwards; the private constructor
		/// makes getInstance the only way to obtain a context.
		/// </summary>
		private static CoreContext INSTANCE = null;
		public ApplicationConfiguration configuration;
		private Domain currentDomain = null;
		private FidoUser currentUser = null;
		private String language = null;

		public ReviewAction currentAction = null;
		public SimpleDevice currentActionDevice = null;

		/// <summary>
		/// Only one database log listener exists at a time; both configureLogLevel and
		/// configureLoginLogLevel create and close it.
		/// </summary>
		private FidoDBLoggerListener loggerListener = null;

		/// <summary>
		/// Keys of the remembered login in the application properties; storeCredentials writes all
		/// four and removeStoredCredentials deletes all four.
		/// </summary>
		private const string PROP_STORED_DOMAIN = "Fido.Domain";
		private const string PROP_STORED_USER = "Fido.User";
		private const string PROP_STORED_PSW = "Fido.Psw";
		private const string PROP_STORED_LANG = "Fido.Lang";

		public static CoreContext getInstance()
		{
			if (INSTANCE == null)
			{
				INSTANCE = new CoreContext();
			}
			return INSTANCE;
		}

        public String AppVersion { get; set; }

		public WebViewController viewController { get; set; }
		public DeviceManager deviceManager { get; }
		public CoreStateManager stateManager { get; }
		public ViewManager viewManager { get; }
		public FidoDatabaseManager mainDatabaseManager { get; }
		public DomainDatabaseManager domainDatabaseManager { get; set; }
		public ODataManager odataManager { get; }
		public BackgroundSyncManager syncManager { get; }
		public Logger Logger { get; }
        public FidoFileSystem FileSystem { get; set; }
      
		/// <summary>
		/// The device and state managers receive this context while it is still being built, and
		/// the view manager is initialised before the remaining managers are created.
		/// </summary>
		private CoreContext()
		{
			Logger = new Logger("FidoCore");
			deviceManager = new DeviceManager(this);
			stateManager = new CoreStateManager(this);
			viewManager = new ViewManager();
			viewManager.init();
			mainDatabaseManager = new FidoDatabaseManager(false);
			odataManager = new ODataManager();
			syncManager = new BackgroundSyncManager(this);
			configuration = new ApplicationConfiguration();
		}

		public String CurrentLanguage
		{
			get
			{
				return language;
			}
			// Only a real change triggers work. When a user is logged in, the new language is
			// re-saved together with the credentials, using domain ID 0 if no domain is selected,
			// even if the user did not ask to be remembered. The web view is then notified.
			set
			{
				bool change = language != value;
				language = value;
				//Change already stored language
				if (change)
				{
					if (currentUser != null)
					{
						storeCredentials(currentUser, getCurrentDomainID() ?? 0, language);
					}
					onLanguageChange(language);
				}
			}
		}
		
		public int CurrentLogCategoryMask
		{
			get
			{
				// 0 when no listener exists, that is when database logging is off.
				return loggerListener?.CategoryMask ?? 0;
			}
		}

		public webprotection.domain.ApplicationUser CurrentApplicationUser
		{
			get
			{
				// Builds a fresh user wrapper on every read from the current user's rights and
				// tree permissions; null while logged out.
				if (currentUser != null)
				{
					return new webprotection.domain.CathodicProtectionUser(new webprotection.domain.SecurityUser() { ListUserRight = currentUser.ListRights, ListTreePermission = currentUser.ListPermissions });
				}
				else
				{
					return null;
				}
			}
		}

		public void selectDomain(Domain domain)
		{
            // Replacing the domain disposes the previous domain database manager before opening
            // the new one; both the database and the file system are keyed by DomainName.
            currentDomain = domain;
            domainDatabaseManager?.Dispose();
			domainDatabaseManager = new DomainDatabaseManager(domain.DomainName, false);
            FileSystem = new FidoFileSystem(domain.DomainName);

            // GESTIONE CONFIGURAZIONI //
			AppConfiguration conf = new AppConfiguration() { DomainID = domain.DomainID };
			// Configurations are read from the main database filtered by the new DomainID and
			// merged into the shared configuration object, which reloadViews reads later.
			List<AppConfiguration> configurations = mainDatabaseManager.listAppConfigurations(conf);
			configuration.Populate(configurations);
		}

		//User operations
		public void onActionStart(int actionMode)
		{
			// The view manager is told first, then currentAction is replaced by a new ReviewAction
			// carrying the mode and, when logged in, the user's names.
			viewManager.onActionStart(actionMode);
			//Init action
			currentAction = new ReviewAction();
			currentAction.Initialize();
			currentAction.ActionMode = actionMode;
			if (currentUser != null)
			{
				currentAction.Username = currentUser.Username;
				currentAction.Fullname = currentUser.Name;
			}
			currentActionDevice = null;
			ActionDescriptor ad = viewManager.getActionDescriptor(actionMode);
			// Device info is captured only when the mode has a descriptor that is not marked as a
			// no-device action; otherwise currentActionDevice stays null.
			if (ad != null && !ad.NoDeviceAction)
			{
				currentActionDevice = deviceManager.GetSimpleDeviceInfo();
			}
			// The connected device is told of the start, then the new action is written to the
			// domain database right away.
			deviceManager.currentDevice?.onActionStart();
			//Perform action
			storeCurrentAction();
		}

		public void onActionAbort()
		{
			currentActionDevice = null;
			// Abort also clears the view manager, which terminate does not; neither of them resets
			// currentAction.
			viewManager.clear();
			deviceManager.currentDevice?.onActionEnd();
		}

		public void onActionTerminate()
		{
			currentActionDevice = null;
			deviceManager.currentDevice?.onActionEnd();
		}

		public bool isActionStarted()
		{
			bool ret = false;
			if (currentAction != null)
			{
				ret = currentAction.IsActionStarted();
			}
			return ret;
		}

		public bool isActionMode(int actionMode)
		{
            bool ret = isActionStarted();
            if (ret)
            {
                // ActionMode is nullable; its value is read only after isActionStarted has
                // confirmed that an action exists.
                ret = currentAction.ActionMode.Value == actionMode;
            }
            return ret;
		}

		public bool isUserLogged()
		{
			return currentUser != null;
		}

        public FidoUser getUserInfo()
        {
			if (currentUser != null)
			{
				// Returns a copy holding only ID, username and name, so callers do not receive the
				// password hash or the rights.
				return new FidoUser() { UserID = currentUser.UserID, Username = currentUser.Username, Name = currentUser.Name };
			}
			return null;
        }
        
		public bool hasUserRight(int rightID)
		{
			webprotection.domain.ApplicationUser user = CurrentApplicationUser;
			if (user == null)
			{
				// Without a user the error is logged and the right is treated as missing, so the
				// method returns false.
				Logger.error("USER IS NULL");
			}
            return user?.allowRightClass(rightID) ?? false;
		}

		public bool isSuperUser()
		{
			return true;
		}

		/// <summary>The selected domain; its DomainName names its database and files.</summary>
		public Domain getCurrentDomain()
		{
			return currentDomain;
		}

		public String getCurrentDomainName()
		{
			if (currentDomain != null)
			{
				// Returns DisplayName, whereas the database and file system are keyed by
				// DomainName.
				return currentDomain.DisplayName;
			}
			return null;
		}
		public int? getCurrentDomainID()
		{
			if (currentDomain != null)
			{
				return currentDomain.DomainID;
			}
			return null;
		}
		public bool isCurrentDomain(int domainID)
		{
			if (currentDomain != null)
			{
				return currentDomain.DomainID == domainID;
			}
			return false;
		}

		public bool doLogin(int domainID, String username, String password, bool remember, String language)
		{
			bool ret = false;
			Domain domain = mainDatabaseManager.getDomain(domainID);
			//Check domain
			if (domain != null)
			{
				// The domain is selected before the credentials are checked, so a failed login
				// still leaves this domain and its database selected.
				selectDomain(domain);
				//Check username and password
				String md5Pass = webprotection.domain.LoginUser.getMd5(new webprotection.domain.LoginUser() { Domain = domain.DomainName, Username = username, Password = password });
				FidoUser fidoUser = domainDatabaseManager.getUser(username);
				if (fidoUser != null && fidoUser.Password.Equals(md5Pass))
				{
					ret = true;
					currentUser = fidoUser;
					Logger.info("LOGIN SUCCESS FOR USER {0}!!", username);
					if (remember)
					{
						// Credentials are saved only when remember is set, and the saved value is
						// the stored hash, not the typed password.
						storeCredentials(fidoUser, domainID, language);
					}
					onLanguageChange(language);
					reloadViews();
				}
				else if (fidoUser == null)
				{
					Logger.error("USER {0} NOT FOUND", username);
				}
				else
				{
					Logger.error("PASSWORD INSERTED FOR USER {0} WRONG!", username);
				}
			}
			else
			{
				Logger.error("DOMAIN ID {0} NOT FOUND", domainID);
			}

			if (ret)
			{
				// A successful login closes any database log listener; a failed one opens a
				// listener on the main database, so failed attempts are logged there while no
				// domain user is known.
				configureLoginLogLevel(false);
			}
			else
			{
				configureLoginLogLevel(true);
			}

			return ret;
		}

		public bool doLogout()
		{
			currentUser = null;
			// The domain stays selected; only the user and the remembered properties are cleared,
			// and the method returns the result of saving the properties.
			return removeStoredCredentials();
		}

		public void checkRememberedLogin()
		{
			try
			{
				Logger.debug("CHECKING REMEMBERED LOGIN");
				if (Xamarin.Forms.Application.Current.Properties.ContainsKey(PROP_STORED_DOMAIN))
				{
					// These casts throw if a stored value has another type; the catch below then
					// leaves no user logged in.
					int domainID = (int)Xamarin.Forms.Application.Current.Properties[PROP_STORED_DOMAIN];
					string username = (string)Xamarin.Forms.Application.Current.Properties[PROP_STORED_USER];
					string password = (string)Xamarin.Forms.Application.Current.Properties[PROP_STORED_PSW];
					string language = (string)Xamarin.Forms.Application.Current.Properties[PROP_STORED_LANG];
					Domain domain = mainDatabaseManager.getDomain(domainID);
					if (domain != null)
					{
						selectDomain(domain);
						//Check username and password
						FidoUser fidoUser = domainDatabaseManager.getUser(username);
						// The stored value is already the hash written by storeCredentials, so it
						// is compared with the user's stored password without hashing again; a
						// mismatch leaves the user logged out without logging anything.
						if (fidoUser != null && fidoUser.Password.Equals(password))
						{
							currentUser = fidoUser;
							Logger.info("REMEMBERED LOGIN SUCCESS!!");
							onLanguageChange(language);
							reloadViews();

						}
					}
				}
				else
				{
					Logger.info("REMEMBERED LOGIN NOT FOUND");
				}
			}
			catch(Exception e)
			{
				currentUser = null;
				Logger.exception(e);
				Logger.error("ERROR RETRIEVING REMEMBERED LOGIN");
			}
		}

		private void storeCredentials(FidoUser user, int domainID, string language)
		{
			Xamarin.Forms.Application.Current.Properties[PROP_STORED_DOMAIN] = domainID;
			Xamarin.Forms.Application.Current.Properties[PROP_STORED_USER] = user.Username;
			Xamarin.Forms.Application.Current.Properties[PROP_STORED_PSW] = user.Password;
			Xamarin.Forms.Application.Current.Properties[PROP_STORED_LANG] = language;
			// Saving is requested only after all four keys are set, so they are persisted
			// together.
			TorneLor.utility.MonitorUtility.doSync(Xamarin.Forms.Application.Current.SavePropertiesAsync());
		}
		private bool removeStoredCredentials()
		{
			Xamarin.Forms.Application.Current.Properties.Remove(PROP_STORED_DOMAIN);
			Xamarin.Forms.Application.Current.Properties.Remove(PROP_STORED_USER);
			Xamarin.Forms.Application.Current.Properties.Remove(PROP_STORED_PSW);
			Xamarin.Forms.Application.Current.Properties.Remove(PROP_STORED_LANG);
			return TorneLor.utility.MonitorUtility.doSync(Xamarin.Forms.Application.Current.SavePropertiesAsync());
		}

		private void onLanguageChange(string language)
		{
			// Sets the field directly rather than through CurrentLanguage, so credentials are not
			// re-stored here. viewController must already be set, because the message is sent
			// through it.
			this.language = language;
			Message message = new Message();
			message.asyncFunctionName = "onLanguageChange";
			message.data = language;
			viewController.notifyAsync(message);
		}
		private void reloadViews()
		{
			bool localMode = configuration.LocalMode;
			string contextMode = configuration.ContextMode;
			// Views reload only when LocalMode or ContextMode differ from the view manager's
			// values; logging into a domain with the same modes keeps the loaded views.
			if (viewManager.LocalMode != localMode || viewManager.ContextMode != contextMode)
			{
				viewManager.LocalMode = localMode;
				viewManager.ContextMode = contextMode;
				viewManager.reloadViews();
			}
		}

		public bool storeCurrentAction()
		{
			bool ret = false;
			try
			{
				// Every store overwrites the stop time with now, so the saved value reflects the
				// latest save.
				currentAction.StopReviewAction = DateTime.Now;
				ret = domainDatabaseManager.storeAction(currentAction);
				Logger.debug(ret, "STORE CURRENT ACTION");

			}
			catch (Exception e)
			{
				Logger.exception(e);
				Logger.error("EXCEPTION OCCURRED STORING CURRENT ACTION!!!");
				// Any failure is logged and reported as false instead of being thrown to the
				// caller.
				ret = false;
			}
			return ret;
		}
		
		public void configureLogLevel(bool activate, int categoryMask)
		{
			// A new listener writes to the domain database. An existing one, for example the
			// main-database listener left by a failed login, is kept, and only its mask changes.
			if (activate && loggerListener == null)
			{
				
				loggerListener = new FidoDBLoggerListener(LoggerManager.genListenerID(), domainDatabaseManager);
				LoggerManager.putListener(loggerListener);
				LoggerManager.startListenerDispatcher();
				Logger.info("DATABASE LOG ACTIVATED");
			}
			else if (!activate && loggerListener != null)
			{
				Logger.info("DATABASE LOG END");
				loggerListener.close();
				loggerListener = null;
			}
			if (activate)
			{
				// The mask is applied on every activating call, so calling again with another mask
				// changes the filter without recreating the listener.
				loggerListener.CategoryMask = categoryMask;
			}
		}

		public void configureLoginLogLevel(bool activate)
		{
			if (activate && loggerListener == null)
			{
				// The login listener writes to the main database with a fixed category mask of 30.
				loggerListener = new FidoDBLoggerListener(LoggerManager.genListenerID(), mainDatabaseManager);
				LoggerManager.putListener(loggerListener);
				LoggerManager.startListenerDispatcher();
				loggerListener.CategoryMask = 30;
				Logger.info("MAIN DATABASE LOG ACTIVATED");
			}
			else if (!activate && loggerListener != null)
			{
				Logger.info("MAIN DATABASE LOG END");
				loggerListener.close();
				loggerListener = null;
			}
		}

		public void flushLog()
		{
			// Does nothing when no listener exists.
			loggerListener?.Flush();
			
		}

		public string GetBackButtonAlertText()
		{
			string BackButtonAlertText = "Back button disabled! Press HOME button to exit the application";
			// Matches by substring, so a tag such as "it-IT" selects Italian. "it" is checked
			// before "es", and any other value, including null, gets English.
			if (language != null && language.Contains("it"))
			{
				BackButtonAlertText = "Pulsante indietro disabilitato! Premere HOME per uscire dall'applicazione";
			}
			else if (language != null && language.Contains("es"))
			{
				BackButtonAlertText = "Botón atrás no habilitado! Presione el botón HOME para salir de la aplicación";
			}
			return BackButtonAlertText;
		}
	}
}
