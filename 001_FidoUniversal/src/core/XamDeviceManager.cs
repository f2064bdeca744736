/*
 * Wraps cross-platform plugins for camera, connectivity, device info, permissions and file sharing
 * behind a lazily created singleton. Several methods block the calling thread on asynchronous
 * plugin calls, either through MonitorUtility.doSync or, for TakePhoto, by dispatching to the main
 * thread and waiting on an event. Permission checks ask the user only on Android and report true
 * elsewhere. Sharing posts work to the main thread without waiting.
 */
using System;
using System.Threading;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.ShareFile;
using FidoUniversal.db;
using TorneLor.utility;

namespace FidoUniversal.core
{
    public class XamDeviceManager
    {

        private static XamDeviceManager instance;

        public static XamDeviceManager Instance
        {
            get
            {
                // When Init fails, the field is reset to null, so this access returns null and the
                // next one tries again. Callers must handle a null instance.
                if (instance == null)
                {
                    instance = new XamDeviceManager();
                    if (!instance.Init()) {
                        instance = null;
                    }
                }
                return instance; 
            }
        }


        public bool Init() {

            // Blocks until the media plugin's asynchronous initialization finishes and returns its
            // result.
            return MonitorUtility.doSync<bool>(CrossMedia.Current.Initialize());
        }

        public bool CanTakePhoto() {
            return CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        }


        public string TakePhotoAndroid(string directoryName, string filename) {

            IMedia media = CrossMedia.Current;

            StoreCameraMediaOptions storeCameraMediaOptions = new StoreCameraMediaOptions
            {
                Directory = directoryName,
                Name = filename
            };

            // Runs the camera call synchronously on the calling thread. If no photo is taken, a
            // null path is returned.
            MediaFile file = MonitorUtility.doSync<MediaFile>(media.TakePhotoAsync(storeCameraMediaOptions));

            string fileName = null;

            if (file != null){
                fileName = file.Path;
            }

            return fileName;
        }

        public string TakePhoto(string directoryName, string filename) {

            ManualResetEvent waitFile = new ManualResetEvent(false);

            MediaFile file = null;

            // The camera call runs on the main thread while the calling thread waits on waitFile.
            // Calling this from the main thread would block the thread that the callback needs.
            Device.BeginInvokeOnMainThread(async () =>
            {

                IMedia media = CrossMedia.Current;

                StoreCameraMediaOptions storeCameraMediaOptions = new StoreCameraMediaOptions
                {
                    Directory = directoryName,
                    Name = filename
                };

                try
                {
                    file = await media.TakePhotoAsync(storeCameraMediaOptions);
                }
                catch (Exception)
                {
                    file = null;
                }
                finally
                {
                    // Setting the event in finally releases the waiting thread even when the
                    // camera call throws. In that case file stays null.
                    waitFile.Set();
                }

            });

            waitFile.WaitOne();

            string fileName = null;

            if (file != null)
            {
                fileName = file.Path;
            }

            return fileName;

        }

        public bool IsDeviceConnected()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        public bool IsWiFiConnected() {

            bool result = false;
            var conns = CrossConnectivity.Current.ConnectionTypes;

            if (conns != null)
            {
                // Returns true as soon as any active connection type is WiFi. A null list counts
                // as not connected.
                foreach (ConnectionType conn in conns)
                {
                    if (conn == ConnectionType.WiFi)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        public bool IsServerReachable(string url) {
            return IsDeviceConnected();
        }

        public string GetDeviceUniqueIdentifier() {
            
            string result = null;

            try {
                Platform p = CrossDeviceInfo.Current.Platform;
                string id = CrossDeviceInfo.Current.Id;

                // Combines platform and device id as "Platform-Id". Returns null if device info
                // cannot be read.
                result = String.Format("{0}-{1}", p, id);
            }catch(Exception ex){
                result = null;
            }

            return result;
        }


        public string GetDeviceInfo() {
            string info = "";
            try
            {
                // The text is "Model Platform v.Version Idiom". Any failure gives an empty string
                // rather than null.
                info = String.Format("{0} {1} v.{2} {3}", CrossDeviceInfo.Current.Model,
                        CrossDeviceInfo.Current.Platform,
                        CrossDeviceInfo.Current.Version,
                        CrossDeviceInfo.Current.Idiom);
            } catch(Exception e){
                info = "";
            }
            return info;
        }

        public void ShareText(String text, String title = "")
        {
            ShareMessage s = new ShareMessage();
            s.Text = text;
            s.Title = title;
        }

        public void ShareLink(String text, String title = "")
        {
            ShareMessage s = new ShareMessage();
            s.Url = text;
            s.Title = title;
        }



        public void ShareDatabase(string domainName = null)
        {
            var db = DependencyService.Get<ISQLiteDatabase>();
            // The database path is resolved through the platform service registered with
            // DependencyService. A null domainName is passed through unchanged.
            var absolutePath = db.getDBAbsolutePath(domainName);
            ShareFile(absolutePath);
        }
        public void ShareFile(string absolutePath)
        {
            // NOTE mettendo in sincrono la crossShare si inchioda
            Device.BeginInvokeOnMainThread(() =>
            {
                // Returns before the share sheet appears. The share is anchored to the web view
                // held by CoreContext's view controller.
                CrossShareFile.Current.ShareLocalFile(absolutePath, "", CoreContext.getInstance().viewController.WebView);
            });
        }

        public string GetExportAbsolutePath(String filename) {
            var db = DependencyService.Get<ISQLiteDatabase>();
            return db.getExportAbsolutePath(filename);
        }

        public bool CheckLocationPermission(){
            bool result = true;

            Platform platform = CrossDeviceInfo.Current.Platform;

            // Only Android asks for the permission. Other platforms return true without checking.
            if (platform == Platform.Android) {
                result = MonitorUtility.doSync(CheckPermission(Permission.Location));
            }

            return result;
        }

        public bool CheckStoragePermission()
        {
            bool result = true;

            Platform platform = CrossDeviceInfo.Current.Platform;

            if (platform == Platform.Android)
            {
                result = MonitorUtility.doSync(CheckPermission(Permission.Storage));
            }

            return result;
        }


        private async Task<bool> CheckPermission(Permission permission)
        {
            bool result = false;
            try
            {

                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                // Su Marshmallow devo chiedere il permesso agli utenti

                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                    // The request returns a map keyed by permission, and the status for the asked
                    // one replaces the earlier check.
                    status = results[permission];
                }

                // e controllo se l'utente ha dato il permesso
                if( status == PermissionStatus.Granted)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

            }catch(Exception e)
            {
                // Any plugin failure, including a missing key in the results map, is reported as
                // not granted.
                result = false;
            }
            return result;
        }

    }
}
