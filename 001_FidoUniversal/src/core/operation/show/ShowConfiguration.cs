/*
 * Builds the data for each screen of the application. ShowOperation.execute creates a fresh
 * message from the view descriptor and may route the view to a loading page first. It then runs
 * the subclass's doExecute, which packs an anonymous object into the message through setData, and
 * finally hands the message to the listener even when doExecute threw. Most subclasses read the
 * shared context.currentAction, and some fill it: the installation and monitor screens store a
 * missing device configuration and installation on it, and the sampler screen caches its sampler
 * list there. AbstractInstallationConfiguration supplies the cable codes offered for a device
 * class.
 */
using TorneLor.utility;
using FidoUniversal.core.operation.listener;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.ui;
using FidoUniversal.utility;
using GalviNia.message.id;
using GalviNia.utility;
using System;
using System.Collections.Generic;
using com.renneto.fido.domain.id;

namespace FidoUniversal.core.operation.show
{
    public class ShowAppConfiguration : ShowOperation
    {
        public ShowAppConfiguration(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Sends the configuration screen under input item "configuration". The raw application
        /// configuration values are included only for super users; otherwise listAppConfigurations
        /// is left unset.
        /// </summary>
        protected override bool doExecute()
        {
            JSConfiguration jData = new JSConfiguration();
            if (context.isSuperUser()) jData.listAppConfigurations = context.configuration.GetListValues();
            jData.language = context.CurrentLanguage;

            // Any positive log category mask turns logging on. The level comes from the first of
            // the flags 2, 4, 8 and 16, tested in that order, that areBitsSet finds in the mask,
            // giving levels 1 to 4; a mask in which only the 4 flag is found gives level 2. A
            // positive mask that matches none of them leaves logActive true with logLevel unset.
            int mask = context.CurrentLogCategoryMask;
            jData.logActive = false;
            if (mask > 0)
            {
                jData.logActive = true;
                if (BitMaskUtility.areBitsSet(2, mask))
                    jData.logLevel = 1;
                else if (BitMaskUtility.areBitsSet(4, mask))
                    jData.logLevel = 2;
                else if (BitMaskUtility.areBitsSet(8, mask))
                    jData.logLevel = 3;
                else if (BitMaskUtility.areBitsSet(16, mask))
                    jData.logLevel = 4;
            }
            
            var data = new
            {
                configuration = jData
            };
            setData(data, "configuration");

            return true;
        }
    }

    public class ShowDeviceConnect : ShowOperation
    {
        public ShowDeviceConnect(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Lists at most two devices. The first is the device the manager currently reports,
        /// replaced by its bridging device when it has one. The second, only while an action is
        /// started, is the device tied to that action when it differs from the current one.
        /// associated is true only when the action's device equals the current device, and in that
        /// case it is not listed twice.
        /// </summary>
        protected override bool doExecute()
        {
            var listDevice = new List<SimpleDevice>();

            bool actionStarted = context.isActionStarted();
            bool associated = false;
            SimpleDevice associatedDevice = null;
            if (actionStarted)
            {
                // The action's device is considered only once an action has started; otherwise
                // lastDevice is sent as null.
                associatedDevice = context.currentActionDevice;
            }
            SimpleDevice currentDevice = context.deviceManager.GetSimpleDeviceInfo();
            if(currentDevice!=null) {
                if (currentDevice.bridgingDevice != null) {
                    listDevice.Add(currentDevice.bridgingDevice);
                } else {
                    listDevice.Add(currentDevice);
                }
            }

            if (associatedDevice != null)
            {
                // Equals decides whether the action's device is the one already listed; a null
                // current device always counts as different.
                if (currentDevice == null || !associatedDevice.Equals(currentDevice))
                {
                    // While bridged communication is open, the action's device is represented by
                    // the bridging device from CurrentDevice; otherwise the action's device is
                    // listed with connected set to false. Example: the action is on device B, the
                    // manager reports A and there is no open bridge, so the list is A then B with
                    // connected false, and associated is false.
                    if (CurrentDevice.BridgingCommunication && CurrentDevice.Open) {
                        var bDevice = CurrentDevice.bridgingDevice;
                        listDevice.Add(bDevice);
                    } else {
                        associatedDevice.connected = false;
                        listDevice.Add(associatedDevice);
                    }
                }
                else
                {
                    associated = true;
                }
            }

            var data = new
            {
                actionStarted = actionStarted,
                lastDevice = associatedDevice,
                associated = associated,
                listDevices = listDevice.ToArray()
            };
            setData(data);

            return true;
        }
    }
    
    public class ShowServerSynchronization : ShowOperation
    {
        public ShowServerSynchronization(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Sends a fixed payload whose only field, p, is false; no synchronisation state is read.
        /// </summary>
        protected override bool doExecute()
        {
            var data = new
            {
                p = false
            };
            setData(data);

            return true;
        }
    }

    public class ShowLogin : ShowOperation
    {
        public ShowLogin(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Sends every domain for the login form along with an empty user. When exactly one domain
        /// exists, its ID is preselected in the user, and a null DomainID becomes 0.
        /// </summary>
        protected override bool doExecute()
        {
            List<Domain> listDomains = context.mainDatabaseManager.listDomains(new Domain());
            List<JSDomain> listJSDomains = FidoJSDomainConverter.toJSDomains(listDomains);
            var jUser = new JSUser();
            if (listDomains != null && listDomains.Count==1)
            {
                jUser.domainID = listDomains[0].DomainID?? 0;
            }
            var data = new
            {
                listDomain = listJSDomains.ToArray(),
                user = jUser
            };
            setData(data);

            return true;
        }
    }

    public class ShowActionNote : ShowOperation
    {
        public ShowActionNote(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Without a current action, an empty review note is sent rather than null, under input
        /// item "action".
        /// </summary>
        protected override bool doExecute()
        {
            JSReviewNote jData = new JSReviewNote();
            if (context.currentAction!=null)
            {
                jData =FidoJSDomainConverter.toJSReviewNote(context.currentAction);
            }
            var data = new
            {
                action = jData
            };
            setData(data, "action");

            return true;
        }
    }

    public class ShowTlcInstallationSecondary : AbstractInstallationConfiguration
    {
        /// <summary>
        /// Flags telling the view which of the second, third and fourth points of an installation
        /// may be edited; checkEnabledPoints fills them from the cable code.
        /// </summary>
        private class EditConfiguration {
            public bool secondEnabled;
            public bool thirdEnabled;
            public bool fourthEnabled;
        }

        public ShowTlcInstallationSecondary(CoreContext context, ViewDescriptor descriptor)
            : base(context, descriptor)
        {
        }

        /// <summary>
        /// Requires a current action with a ReviewInstallation, since its cable is read without a
        /// check; a failure here is caught and logged by execute. installation is always a
        /// one-element array, and its entry stays null when no current installation is set.
        /// </summary>
        protected override bool doExecute()
        {
            var currentAction = context.currentAction;
            var reviewInstallation = currentAction.ReviewInstallation;
            var deviceConfiguration = currentAction.DeviceConfiguration;
            var cInstallation = new object[1];
            if (currentAction.CurrentInstallation != null)
            {
                cInstallation[0] = FidoJSDomainConverter.toSimplePoint(currentAction.CurrentInstallation);
            }
            // A null cable code is treated as 0, which falls to the default case with no extra
            // points enabled.
            var editConfig = checkEnabledPoints(reviewInstallation.Cable??0);
            // custIBK is true only when the CustomizationDranovio option is on, a device
            // configuration exists and isIbkDevice accepts it. Because the null check comes first,
            // isIbkDevice is never called with null.
            var data = new
            {
                currentConfiguration = FidoJSDomainConverter.toInstallationConfiguration(reviewInstallation, currentAction),
                installation = cInstallation,
                editConfig = new
                {
                    secondEnabled = editConfig.secondEnabled,
                    thirdEnabled = editConfig.thirdEnabled,
                    fourthEnabled = editConfig.fourthEnabled
                },
                custIBK = context.configuration.CustomizationDranovio && deviceConfiguration!=null && IDeviceVersion.isIbkDevice(deviceConfiguration)
            };
            setData(data, "currentConfiguration");

            return true;
        }

        /// <summary>
        /// Maps cable codes to editable points: 6 and 7 enable only the fourth, 9 and 10 only the
        /// second, 11 and 23 all three, and any other code none.
        /// </summary>
        private EditConfiguration checkEnabledPoints(int cable)
        {
            var editConfig = new EditConfiguration();
            switch (cable)
            {
                case 6:
                case 7:
                    editConfig.secondEnabled = false;
                    editConfig.thirdEnabled = false;
                    editConfig.fourthEnabled = true;
                    break;
                case 9:
                case 10:
                    editConfig.secondEnabled = true;
                    editConfig.thirdEnabled = false;
                    editConfig.fourthEnabled = false;
                    break;
                case 11:
                case 23:
                    editConfig.secondEnabled = true;
                    editConfig.thirdEnabled = true;
                    editConfig.fourthEnabled = true;
                    break;
                default:
                    editConfig.secondEnabled = false;
                    editConfig.thirdEnabled = false;
                    editConfig.fourthEnabled = false;
                    break;
            }

            return editConfig;
        }
    }

    /// <summary>
    /// Monitor screen with two hooks for subclasses: canConfigureOnOff feeds the editable flag, and
    /// getInputItemName supplies the input item passed to setData.
    /// </summary>
    public class ShowMonitor : ShowOperation
    {
        public ShowMonitor(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        protected virtual bool canConfigureOnOff()
        {
            return true;
        }

        protected virtual string getInputItemName()
        {
            return "";
        }

        /// <summary>
        /// Requires a current action with a DeviceConfiguration, which is dereferenced without a
        /// check. Builds the sampler readings from the latest device monitor, adds the shunt
        /// values, stored comparisons and instant-off settings, and then sends them.
        /// </summary>
        protected override bool doExecute()
        {
            var currentAction = context.currentAction;
            var deviceMonitor = context.deviceManager.GetLatestDeviceMonitor();
            var listSampler = (List<SamplerMonitor>) null;
            if (deviceMonitor!=null)
            {
                listSampler = deviceMonitor.listSamplers;
            }
            
            // 30000 and 60 are used when there is no review installation, or when its
            // ShuntMilliAmpere or ShuntMilliVoltage is null.
            double shuntAmperes = 30000;
            double shuntVoltage = 60;
            if (currentAction.ReviewInstallation != null)
            {
                shuntAmperes = currentAction.ReviewInstallation.ShuntMilliAmpere ?? 30000;
                shuntVoltage = currentAction.ReviewInstallation.ShuntMilliVoltage ?? 60;
            }

            // Stored measures are merged into the samplers only when both exist; with no monitor
            // data, listMonitor is sent as null.
            if (currentAction.listReviewMeasures != null && currentAction.listReviewMeasures.Count > 0 && listSampler!=null)
            {
                populateMeasures(listSampler, currentAction.listReviewMeasures);
            }

            SimpleOnOffConfiguration jsOnOff = null;
            // Custom on/off settings are offered only when the device configuration has both
            // CustomIoff and InstantOffPbtSampler. They are editable when
            // InstantOffDeviceConfigurable is set, unless CustomIoffNotConfigurable is also set,
            // which locks them and forces the sent configuration to active.
            bool jsOnOffCustom = (currentAction.DeviceConfiguration.CustomIoff && currentAction.DeviceConfiguration.InstantOffPbtSampler);
            bool jsOnOffEditable = false;
            if (jsOnOffCustom)
            {
                jsOnOff = FidoJSDomainConverter.toSimpleOnOffConfiguration(currentAction.DeviceConfiguration);
                jsOnOffEditable = currentAction.DeviceConfiguration.InstantOffDeviceConfigurable;
                if(jsOnOffEditable && currentAction.DeviceConfiguration.CustomIoffNotConfigurable)
                {
                    jsOnOffEditable = false;
                    if (jsOnOff != null && !jsOnOff.active)
                        jsOnOff.active = true;
                }
            }

            var data = new
            {
                listMonitor = listSampler,
                amp = shuntAmperes,
                volt = shuntVoltage,
                jsOnOffCustom = jsOnOffCustom,
                jsOnOffEditable = jsOnOffEditable,
                editable = canConfigureOnOff(),
                jsOnOff = jsOnOff
            };
            setData(data, getInputItemName());
            // Turns on request mask 2 in the device manager each time the monitor is shown, after
            // its data is set.
            context.deviceManager.ToggleRequestMask(2, true);

            return true;
        }

        /// <summary>
        /// For each review measure, copies the comparison minimum, average and maximum and the
        /// converted confirmation onto the sampler monitor whose samplerID matches the measure's
        /// SamplerID. The monitor objects are changed in place.
        /// </summary>
        private void populateMeasures(List<SamplerMonitor> listSamplers, List<ReviewMeasure> listMeasures)
        {
            Logger.debug("REPOPULATE INSERTED MEASURES {0}", listMeasures.Count);
            var mapMeasures = CollectionUtility.getHashMap(listMeasures, measure => measure.SamplerID);
            foreach (var monitor in listSamplers)
            {
                var measure = mapMeasures[monitor.samplerID];
                if (measure!=null)
                {
                    monitor.compareMin = measure.MeasureMinCompare;
                    monitor.compareAvg = measure.MeasureAvgCompare;
                    monitor.compareMax = measure.MeasureMaxCompare;
                    monitor.measureValidID = FidoJSDomainConverter.toMeasureValidID(measure.Confirmation);
                }
            }
        }
    }

    public class ShowServerConnection : ShowOperation
    {
        public ShowServerConnection(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Sends a newly created ServerConnectionStatus together with whether action mode 1 is
        /// active.
        /// </summary>
        protected override bool doExecute()
        {
            var jData = new ServerConnectionStatus();

            bool isActionOpen = context.isActionMode(1);

            var data = new
            {
                jData = jData,
                isActionOpen = isActionOpen
            };
            setData(data);

            return true;
        }
    }

    public class ShowSamplerConfiguration : ShowOperation
    {
        public ShowSamplerConfiguration(CoreContext context, ViewDescriptor viewDescriptor)
            : base(context, viewDescriptor, false)
        {
            this.viewDescriptor = viewDescriptor;
            this.listener = new ShowListener(this.context);
        }

        /// <summary>
        /// Uses the cached sampler configurations of the device, or builds them once from cable
        /// index 0 and stores them back; a null cable counts as cable 0.
        /// </summary>
        protected override bool doExecute()
        {
            FidoDeviceConfiguration deviceConfiguration = context.currentAction.DeviceConfiguration;
            List<FidoSamplerConfiguration> listSamplers = deviceConfiguration.ListSamplerConfigurations;
            if (listSamplers == null)
            {
                listSamplers = IFidoCableSamplers.getSamplerConfiguration(deviceConfiguration.Cable ?? 0, 0, context, deviceConfiguration.DeviceClass, deviceConfiguration.DeviceClassMask, deviceConfiguration.DeviceCustomization);
                deviceConfiguration.ListSamplerConfigurations = listSamplers;
            }
            var jListSampler = new List<SimpleSampler>(listSamplers.Count);
            if (listSamplers != null)
            {
                // The measure unit coder is read once and applied to every sampler converted
                // below.
                String measureUnitCoder = context.configuration.GetMeasureUnitCoder();
                foreach (FidoSamplerConfiguration samplerConfiguration in listSamplers)
                {
                    jListSampler.Add(FidoJSDomainConverter.toSimpleSampler(samplerConfiguration, measureUnitCoder));
                }
            }

            // multiplySampler comes from the Application.MultiplierSamplers setting, with false
            // passed as the default; the list is sent under input item "listSamplers".
            var data = new
            {
                multiplySampler = context.configuration.GetBooleanValue("Application.MultiplierSamplers", false),
                listSamplers = jListSampler
            };
            setData(data, "listSamplers");

            return true;
        }
    }

    public class ShowModemConfiguration : ShowOperation
    {
        public ShowModemConfiguration(CoreContext context, ViewDescriptor viewDescriptor)
            : base(context, viewDescriptor, false)
        {
            this.viewDescriptor = viewDescriptor;
            this.listener = new ShowListener(this.context);
        }

        /// <summary>
        /// Offers the stored mobile providers plus one editable CUSTOM entry with ProviderID -1.
        /// When a device configuration exists, that entry is prefilled with the device's private
        /// APN address, username, password and SMSC phone. The same CUSTOM object is appended last
        /// and sent as currentConfiguration, so the screen always opens on it.
        /// </summary>
        protected override bool doExecute()
        {
            FidoDeviceConfiguration deviceConfiguration = context.currentAction.DeviceConfiguration;
            List<MobileProvider> listProviders = context.mainDatabaseManager.listMobileProviders(new MobileProvider());
            // A null provider list is replaced by an empty one so the CUSTOM entry can still be
            // added.
            if (listProviders == null)
                listProviders = new List<MobileProvider>();
            var defaultConfiguration = new MobileProvider();
            defaultConfiguration.Editable =true;
            defaultConfiguration.ProviderID = -1;
            defaultConfiguration.ProviderName = "CUSTOM";
            if (deviceConfiguration != null)
            {
                // When a device configuration exists, its ModemConfiguration must be set too,
                // because it is read without a check.
                defaultConfiguration.ApnAddress = deviceConfiguration.ModemConfiguration.PrivateApnAddress;
                defaultConfiguration.ApnUsername = deviceConfiguration.ModemConfiguration.PrivateApnUsername;
                defaultConfiguration.ApnPassword = deviceConfiguration.ModemConfiguration.PrivateApnPassword;
                defaultConfiguration.SmscPhone = deviceConfiguration.ModemConfiguration.SmscPhone;
            }
            listProviders.Add(defaultConfiguration);

            var data = new
            {
                listModems = listProviders,
                currentConfiguration = defaultConfiguration
            };
            setData(data, "currentConfiguration");

            return true;
        }
    }

    /// <summary>
    /// Base for installation screens, giving them the device reported by the device manager and the
    /// cable codes offered for a device class.
    /// </summary>
    public abstract class AbstractInstallationConfiguration : ShowOperation
    {
        public AbstractInstallationConfiguration(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        protected internal FidoDeviceConfiguration getCurrentDevice()
        {
            return context.deviceManager.GetCurrentDeviceInfo();
        }

        /// <summary>
        /// A null device class is treated as 1, which lands in the final default list. The
        /// Application.ClientDorsaTra setting overrides the class and yields codes 130 to 135.
        /// Otherwise classes 4 and 10 give 300 to 314, class 9 gives 126, 127, 129, 128, classes 11
        /// and 12 give 150 to 155, class 2 gives 120, 125, 124, 123, and any other class gives the
        /// 25 codes below. The order of addition is the order sent to the view; the list is not
        /// sorted.
        /// </summary>
        protected internal List<int> getCableList(int? deviceClass)
        {
            if (deviceClass == null)
                deviceClass = 1;

            bool airQualityCustomization = context.configuration.GetBooleanValue("Application.ClientDorsaTra", false);

            List<int> listCables = new List<int>();
            if (airQualityCustomization)
            {
                listCables.Add(130);
                listCables.Add(131);
                listCables.Add(132);
                listCables.Add(133);
                listCables.Add(134);
                listCables.Add(135);
            }
            else 
            {
                if (deviceClass == 4 || deviceClass == 10)
                {
                    listCables.Add(300);
                    listCables.Add(301);
                    listCables.Add(302);
                    listCables.Add(303);
                    listCables.Add(304);
                    listCables.Add(305);
                    listCables.Add(306);
                    listCables.Add(307);
                    listCables.Add(308);
                    listCables.Add(309);
                    listCables.Add(310);
                    listCables.Add(311);
                    listCables.Add(312);
                    listCables.Add(313);
                    listCables.Add(314);
                }
                else if (deviceClass == 9)
                {
                    listCables.Add(126);
                    listCables.Add(127);
                    listCables.Add(129);
                    listCables.Add(128);
                }
                else if (deviceClass == 11 || deviceClass == 12)
                {
                    listCables.Add(150);
                    listCables.Add(151);
                    listCables.Add(152);
                    listCables.Add(153);
                    listCables.Add(154);
                    listCables.Add(155);
                }
                else if (deviceClass == 2)
                {
                    listCables.Add(120);
                    listCables.Add(125);
                    listCables.Add(124);
                    listCables.Add(123);
                }
                else
                {
                    listCables.Add(2);
                    listCables.Add(25);
                    listCables.Add(13);
                    listCables.Add(1);
                    listCables.Add(12);
                    listCables.Add(24);
                    listCables.Add(20);
                    listCables.Add(14);
                    listCables.Add(3);
                    listCables.Add(10);
                    listCables.Add(6);
                    listCables.Add(9);
                    listCables.Add(4);
                    listCables.Add(7);
                    listCables.Add(5);
                    listCables.Add(16);
                    listCables.Add(8);
                    listCables.Add(11);
                    listCables.Add(23);
                    listCables.Add(15);
                    listCables.Add(18);
                    listCables.Add(140);
                    listCables.Add(141);
                    listCables.Add(143);
                    listCables.Add(142);
                }
            }

            return listCables;
        }
    }

    public class ShowTlcInstallationConfiguration : AbstractInstallationConfiguration
    {
        public ShowTlcInstallationConfiguration(CoreContext context, ViewDescriptor descriptor)
            : base(context, descriptor)
        {
        }

        /// <summary>
        /// When the action has no device configuration yet, the one reported by the device manager
        /// is stored on the action. It is then filled from the application configuration, device
        /// fields first and modem settings second, and later screens reuse it from the action.
        /// Without any device, the cable list is sent empty.
        /// </summary>
        protected override bool doExecute()
        {
            ReviewAction currentAction = context.currentAction;
            FidoDeviceConfiguration deviceConfiguration = currentAction.DeviceConfiguration;
            if (deviceConfiguration==null)
            {
                deviceConfiguration = getCurrentDevice();
                currentAction.DeviceConfiguration = deviceConfiguration;
                if (deviceConfiguration!=null)
                {
                    context.configuration.FillDeviceConfiguration(deviceConfiguration);
                    context.configuration.FillModemConfiguration(deviceConfiguration.ModemConfiguration);
                }
            }
            var listCables = deviceConfiguration != null ? getCableList(deviceConfiguration.DeviceClass) : new List<int>();
            // installation is always a one-element array whose entry stays null without a current
            // installation. An empty configuration item is sent when the action has no review
            // installation.
            var cInstallation = new object[1];
            if (currentAction.CurrentInstallation!=null)
            {
                cInstallation[0] = FidoJSDomainConverter.toSimplePoint(currentAction.CurrentInstallation);
            }
            var jInstallation = new InstallationConfigurationItem();
            if(currentAction.ReviewInstallation!=null)
            {
                jInstallation = FidoJSDomainConverter.toInstallationConfiguration(currentAction.ReviewInstallation, currentAction);
            }
            // modifyPoints reflects the Application.EditPoint setting, with false passed as the
            // default.
            var data = new
            {
                currentConfiguration = jInstallation,
                listCables = listCables,
                installation = cInstallation,
                modifyPoints = context.configuration.GetBooleanValue("Application.EditPoint", false)
            };
            setData(data, "currentConfiguration");

            return true;
        }
    }

    /// <summary>
    /// Standalone variant of ShowTlcMonitor: it shows the loading page first, returns false from
    /// canConfigureOnOff, and loads device and installation data itself before the base class runs.
    /// </summary>
    public class ShowTlcMonitorStandalone : ShowTlcMonitor
    {
        public ShowTlcMonitorStandalone(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor)
        {
            // Makes execute route the view to the loading page before doExecute runs.
            longLoading = true;
        }

        protected override bool canConfigureOnOff()
        {
            return false;
        }

        /// <summary>
        /// The order matters. LoadDataFromDB fills the action's device configuration and review
        /// installation, ManageOnOffConfiguration then runs with true, and only after that does the
        /// base class build the screen from this state.
        /// </summary>
        protected override bool doExecute()
        {
            var currentAction = context.currentAction;
            LoadDataFromDB(currentAction);
            new simple.ManageOnOffConfiguration(context, true).execute();
            return base.doExecute();
        }

        /// <summary>
        /// Fills the action with the current device configuration in the same way as the
        /// installation screen. If there is no review installation but a device is known, it
        /// creates one, stores it on the action and populates it from the first installation listed
        /// for that device ID. If none is listed, the empty review installation stays on the
        /// action, so later calls do not query again.
        /// </summary>
        private void LoadDataFromDB(ReviewAction currentAction)
        {
            var deviceConfiguration = currentAction.DeviceConfiguration;
            if (deviceConfiguration == null)
            {
                deviceConfiguration = context.deviceManager.GetCurrentDeviceInfo();
                currentAction.DeviceConfiguration = deviceConfiguration;
                if (deviceConfiguration != null)
                {
                    context.configuration.FillDeviceConfiguration(deviceConfiguration);
                    context.configuration.FillModemConfiguration(deviceConfiguration.ModemConfiguration);
                }
            }
            var reviewInstallation = currentAction.ReviewInstallation;
            if (reviewInstallation == null && deviceConfiguration != null)
            {
                reviewInstallation = new ReviewInstallation();
                currentAction.ReviewInstallation = reviewInstallation;
                Installation paramInstallation = new Installation();
                paramInstallation.DeviceID = deviceConfiguration.DeviceID;
                List<Installation> listInstallation = DomainDS.listInstallations(paramInstallation);
                if (listInstallation != null && listInstallation.Count > 0)
                {
                    Installation installation = listInstallation[0];
                    reviewInstallation.PopulateInstallation(installation);
                }
            }
        }
    }

    public abstract class ShowOperation : BaseOperation
    {
        protected ViewDescriptor viewDescriptor;
        protected bool longLoading;
        /// <summary>
        /// Recreated on each execute, so data from an earlier run never carries over.
        /// </summary>
        protected jsLayer.Message message;
        /// <summary>
        /// When set, execute does not hand the message to the listener.
        /// </summary>
        protected internal bool toSkip;

        protected abstract bool doExecute();

        public ShowOperation(CoreContext context, ViewDescriptor viewDescriptor, bool longLoading = false) : base(context)
        {
            this.viewDescriptor = viewDescriptor;
            this.longLoading = longLoading;
            this.toSkip = false;
            this.listener = new ShowListener(this.context);
        }

        public bool Skippable { get; set; }

        public bool ToSkip
        {
            get { return toSkip; }
        }

        /// <summary>
        /// The message is created and filled from the view descriptor before the optional loading
        /// page and before doExecute, so subclasses can call setData. An exception from doExecute
        /// is logged and leaves the result false. The finally block still passes the message, with
        /// whatever data was already set, to the listener unless ToSkip is true.
        /// </summary>
        public override bool execute()
        {
            bool eRes = false;
            this.message = new jsLayer.Message();
            viewDescriptor.populateMessage(message);
            if (longLoading)
            {
                showProgress();
            }
            try
            {
                eRes = doExecute();
            }
            catch (Exception e)
            {
                context.Logger.error("EXCEPTION OCCURRED IN SHOW OPERATION \"{0}\"!!!", this);
                context.Logger.exception(e);
            }
            finally
            {
                if (!ToSkip)
                {
                    listener.onComplete(message);
                }
            }
            return eRes;
        }

        /// <summary>
        /// Replaces both the payload and the input item name, so the last call before execute
        /// finishes wins; the default name is empty.
        /// </summary>
        public void setData(object data, string inputItemName = "")
        {
            this.message.data = data;
            this.message.inputItemName = inputItemName;
        }
        
        /// <summary>
        /// Sends a separate message routed to "loading-progress" straight to the view controller,
        /// without going through the listener.
        /// </summary>
        private void showProgress()
        {
            jsLayer.Message progressMessage = new jsLayer.Message();
            progressMessage.routeUrl = "loading-progress";
            context.viewController.notifyChangeView(progressMessage);
        }
    }

    public class ShowMain : ShowOperation
    {
        public ShowMain(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Sends the main context list from GenerateMainContext. For a logged-in user it also sends
        /// the converted user with the current domain name; otherwise user is null.
        /// </summary>
        protected override bool doExecute()
        {
            var genMainContext = new simple.GenerateMainContext(context);
            genMainContext.execute();
            List<SimpleContextDescriptor> listContext = genMainContext.ListContext;
            JSUser jUser = null;
            if (context.isUserLogged())
            {
                jUser = FidoJSDomainConverter.toJSUser(context.getUserInfo());
                jUser.domainName = context.getCurrentDomainName();
            }
            var data = new
            {
                listContext = listContext.ToArray(),
                user = jUser
            };
            setData(data);

            return true;
        }
    }

    public class ShowEmpty : ShowOperation
    {
        public ShowEmpty(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Sets no data, so execute delivers the message exactly as the view descriptor filled it.
        /// </summary>
        protected override bool doExecute()
        {
            return true;
        }
    }
    
    public class ShowOperatorMonitor : ShowMonitor
    {
        public ShowOperatorMonitor(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor)
        {
        }

        /// <summary>
        /// Runs the monitor screen and reports success even when its result was false.
        /// </summary>
        protected override bool doExecute()
        {
            base.doExecute();
            return true;
        }
    }

    public class ShowOperatorInstallationConfiguration : ShowOperation
    {
        public ShowOperatorInstallationConfiguration(CoreContext context, ViewDescriptor descriptor) : base(context, descriptor, false)
        {
        }

        /// <summary>
        /// Offers the fixed cable codes 1 to 4 and the installations of the selected domain as
        /// points. Writes the message data and input item directly, with the same effect as
        /// setData(data, "currentConfiguration").
        /// </summary>
        protected override bool doExecute()
        {
            List<int> listCables = new List<int>();
            listCables.Add(1);
            listCables.Add(2);
            listCables.Add(3);
            listCables.Add(4);

            object[] listPoints = new object[10];
            // Switches the current domain to "MIVAVAN" before reading installations. The change
            // stays in effect after this step.
            context.selectDomain(new Domain() { DomainName = "MIVAVAN" });
            var dbInstallations = context.domainDatabaseManager.listInstallations(new Installation());
            if (dbInstallations!=null && dbInstallations.Count>0)
            {
                // The array is resized to one entry per stored installation, each carrying its
                // point ID, name, cable and shunt values.
                listPoints = new object[dbInstallations.Count];
                int i = 0;
                foreach (var inst in dbInstallations)
                {
                    listPoints[i] = new { id = inst.PointID, name = inst.PointName, cable = inst.Cable, a = inst.ShuntMilliAmpere, v = inst.ShuntMilliVoltage};
                    i++;
                }
            }
            else
            {
                // With no stored installations, ten fixed points fill the default ten-slot array.
                listPoints[0] = new { id = 1, name = "PP-001-0850", cable = 1, a = 30000, v = 60 };
                listPoints[1] = new { id = 2, name = "PP-010-0850", cable = 2, a = 15000, v = 60 };
                listPoints[2] = new { id = 3, name = "PP-012-0850", cable = 3, a = 20000, v = 60 };
                listPoints[3] = new { id = 4, name = "PP-100-0851", cable = 4, a = 30000, v = 60 };
                listPoints[4] = new { id = 5, name = "PP-112-0851", cable = 1, a = 15000, v = 60 };
                listPoints[5] = new { id = 6, name = "PP-110-0852", cable = 2, a = 30000, v = 60 };
                listPoints[6] = new { id = 7, name = "PP-004-0852", cable = 3, a = 15000, v = 60 };
                listPoints[7] = new { id = 8, name = "PP-008-0853", cable = 4, a = 20000, v = 60 };
                listPoints[8] = new { id = 9, name = "PPC-012-0853", cable = 1, a = 30000, v = 60 };
                listPoints[9] = new { id = 10, name = "PPC-001-0854", cable = 1, a = 30000, v = 60 };
            }

            var data = new
            {
                currentConfiguration = new InstallationConfigurationItem(),
                listCables = listCables,
                points = listPoints
            };
            this.message.data = data;
            this.message.inputItemName = "currentConfiguration";

            return true;
        }
    }
}
