/*
 * Applies an installation configuration from the message to the current review action. doExecute
 * loads the installation by its first point and copies it into a fresh ReviewInstallation.
 * populateUserChanges then compares the user's values with it, building a change bitmask and
 * writing the new values into both objects; a non-zero mask stores the installation and is merged
 * into the action's OperationMask. The device configuration then gets the cable, a possible device
 * ID change, the PBT bit from checkPbtEnabled and, possibly, the 24h IOff flag.
 */
using System;
using TorneLor.matcher;
using TorneLor.utility;
using FidoUniversal.domain;
using FidoUniversal.domain.js;
using FidoUniversal.jsLayer;
using FidoUniversal.webbabel.domain.mask;
using GalviNia.message.id;

namespace FidoUniversal.core.operation.message
{
    public class StoreInstallationConfiguration : MessageOperation<InstallationConfigurationItem>
    {
        public StoreInstallationConfiguration(CoreContext context, Message message)
            : base(context, message)
        {
        }

        protected override bool doExecute(InstallationConfigurationItem data)
        {
            // The action gets a new ReviewInstallation before the lookup, so when no installation
            // is found the stored action carries an empty one.
            var reviewAction = context.currentAction;
            var reviewInstallation = new ReviewInstallation();
            reviewAction.ReviewInstallation = reviewInstallation;

            // Progress goes 0%, then 50% once the installation is found, then 100%:
            // setSimpleProgress(1, 2) gives 1*100.0/2 = 50.
            setSimpleProgress(0, 2);

            var installation = context.domainDatabaseManager.getInstallationByPoint(data.firstPointID);

            if (installation != null)
            {
                setSimpleProgress(1, 2);

                reviewAction.CurrentInstallation = installation;
                // This must run before populateUserChanges, which compares the message data
                // against the values copied here.
                populateReviewInstallation(reviewInstallation, installation);

                var operationMask = populateUserChanges(reviewInstallation, installation, data);
                // Change bits are merged into any mask the action already holds; a null mask
                // counts as 0.
                reviewAction.OperationMask = BitMaskUtility.setBitSet(operationMask, reviewAction.OperationMask ?? 0,
                    true);
                if (operationMask != 0)
                {
                    // STORE INSTALLATION CHANGES
                    DomainDS.storeInstallation(installation);
                }

                var deviceConfiguration = reviewAction.DeviceConfiguration;
                // The cable is copied as given, null included, before checkPbtEnabled reads it.
                deviceConfiguration.Cable = data.cableID;

                // ChangeDeviceID is recorded only when the installation has a device ID and it
                // differs from the configured one.
                if (installation.DeviceID != null)
                {
                    if (deviceConfiguration.DeviceID != installation.DeviceID)
                    {
                        reviewInstallation.ChangeDeviceID = installation.DeviceID;
                    }
                }

                checkPbtEnabled(deviceConfiguration);

                // 24h IOff activation is flagged only when it is requested and the PBT check above
                // left PBT enabled.
                if (deviceConfiguration.ActivateIOff24 && deviceConfiguration.EnablePbt)
                {
                    reviewAction.OperationMask = BitMaskUtility.setBitSet(IOperationMask.OPERATION_ACTIVATE_IOFF_24H,
                        reviewAction.OperationMask ?? 0, true);
                }
            }
            setSimpleProgress(2, 2);
            // The result is that of storing the action, so a missing installation still succeeds
            // if the store does.
            return context.storeCurrentAction();
        }

        /// <summary>
        /// The second, third and fourth point slots all take the installation's own point ID and
        /// name.
        /// </summary>
        private void populateReviewInstallation(ReviewInstallation reviewInstallation, Installation installation)
        {
            reviewInstallation.PopulateInstallation(installation);
            reviewInstallation.SecondPointID = installation.PointID;
            reviewInstallation.SecondPointName = installation.PointName;
            reviewInstallation.ThirdPointID = installation.PointID;
            reviewInstallation.ThirdPointName = installation.PointName;
            reviewInstallation.FourthPointID = installation.PointID;
            reviewInstallation.FourthPointName = installation.PointName;
        }

        private int populateUserChanges(ReviewInstallation reviewInstallation, Installation installation, InstallationConfigurationItem data)
        {
            // Address, place and coordinates count as changes only when the Application.EditPoint
            // setting is on; it defaults to false.
            var editPoint = context.configuration.GetBooleanValue("Application.EditPoint", false);
            var operationMask = 0;

            var pointPlace = data.place;
            var pointAddress = data.address;
            var pointLatitude = data.latitude;
            var pointLongitude = data.longitude;
            // A missing cable becomes 0, and 0 skips the cable change check below.
            var pointCable = data.cableID ?? 0;

            var reviewPlace = reviewInstallation.Place;
            var reviewAddress = reviewInstallation.Address;
            var reviewLatitude = reviewInstallation.Latitude;
            var reviewLongitude = reviewInstallation.Longitude;
            var reviewCable = reviewInstallation.Cable;

            if (editPoint)
            {
                // An empty or null address never sets a bit by itself, though once any other bit
                // is set the copy below writes it over the stored value anyway.
                if (pointAddress != null && pointAddress.Length > 0)
                {
                    if (reviewAddress == null || !pointAddress.Equals(reviewAddress))
                    {
                        operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_ADDRESS, operationMask,
                            true);
                    }
                }
                if (pointPlace != null && pointPlace.Length > 0)
                {
                    if (reviewPlace == null || !pointPlace.Equals(reviewPlace))
                    {
                        operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_PLACE, operationMask, true);
                    }
                }
                if (pointLatitude != null)
                {
                    // Coordinates are compared through areEqualDouble with 6 rather than by exact
                    // equality.
                    if (reviewLatitude == null ||
                        !MathUtility.areEqualDouble(reviewLatitude, pointLatitude, 6))
                    {
                        operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_LATITUDE, operationMask,
                            true);
                    }
                }
                if (pointLongitude != null)
                {
                    if (reviewLongitude == null ||
                        !MathUtility.areEqualDouble(reviewLongitude, pointLongitude, 6))
                    {
                        operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_LONGITUDE, operationMask,
                            true);
                    }
                }
            }

            if (pointCable != 0)
            {
                if (reviewCable == null ||
                    pointCable != reviewCable.Value)
                {
                    operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_CABLE, operationMask, true);
                }
            }


            // Shunt values are checked only for cables with a bronze shunt. Missing review values
            // count as 0 for the first shunt, while the second shunt is compared with the raw
            // review values.
            if (ICable.hasBronzeShunt(pointCable))
            {
                var reviewShuntMilliAmpere = reviewInstallation.ShuntMilliAmpere ?? 0;
                var reviewShuntMilliVoltage = reviewInstallation.ShuntMilliVoltage ?? 0;
                
                if (data.shuntMilliAmpere != 
                    reviewShuntMilliAmpere)
                {
                    operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_SHUNT_MILLI_AMPERE, operationMask,
                        true);
                }

                if (data.shuntMilliVoltage != 
                    reviewShuntMilliVoltage)
                {
                    operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_SHUNT_MILLI_VOLTAGE, operationMask,
                        true);
                }
                if (ICable.hasMoreShunt(pointCable))
                {
                    if (data.shunt2MilliAmpere !=
                        reviewInstallation.Shunt2MilliAmpere)
                    {
                        // The second shunt sets the same change bits as the first, so the mask
                        // cannot tell which shunt changed.
                        operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_SHUNT_MILLI_AMPERE, operationMask,
                            true);
                    }

                    if (data.shunt2MilliVoltage !=
                        reviewInstallation.Shunt2MilliVoltage)
                    {
                        operationMask = BitMaskUtility.setBitSet(IOperationMask.CHANGE_POINT_SHUNT_MILLI_VOLTAGE, operationMask,
                            true);
                    }
                }
            }

            // CHANGE REVIEW INSTALLATION
            if (operationMask != 0)
            {
                // Any change bit copies every point field from the message into both objects, not
                // only the changed fields. Shunt values go only to the review installation.
                reviewInstallation.Cable = data.cableID;
                reviewInstallation.Address = data.address;
                reviewInstallation.Place = data.place;
                reviewInstallation.Latitude = data.latitude;
                reviewInstallation.Longitude = data.longitude;

                installation.Cable = data.cableID;
                installation.Address = data.address;
                installation.Place = data.place;
                installation.Latitude = data.latitude;
                installation.Longitude = data.longitude;

                if (ICable.hasBronzeShunt(pointCable))
                {
                    reviewInstallation.ShuntMilliVoltage = data.shuntMilliVoltage;
                    reviewInstallation.ShuntMilliAmpere = data.shuntMilliAmpere;
                    if (ICable.hasMoreShunt(pointCable))
                    {
                        reviewInstallation.Shunt2MilliVoltage = data.shunt2MilliVoltage;
                        reviewInstallation.Shunt2MilliAmpere = data.shunt2MilliAmpere;
                    }
                }
            }
            return operationMask;
        }

        /// <summary>
        /// Writes the PBT result into DeviceMask through flag 4, clearing it when neither condition
        /// holds. DeviceMask.Value is read, so it must not be null.
        /// </summary>
        private void checkPbtEnabled(FidoDeviceConfiguration device)
        {
            var pbtEnabledConfigurations =
                context.configuration.GetArrayStringMatcher("Application.PbtEnabledConfigurations");

            // PBT is on either for cables always enabled or for cables
            // whose text matches a configured pattern.
            var checkPbtEnabled = (device.Cable != null && ICable.isAlwaysPbtEnabled(device.Cable.Value))
                                  || (pbtEnabledConfigurations != null &&
                                      pbtEnabledConfigurations.match(ICable.getText(device.Cable), true));

            device.DeviceMask = BitMaskUtility.setBitSet(4, device.DeviceMask.Value,
                checkPbtEnabled);
        }
    }
}
