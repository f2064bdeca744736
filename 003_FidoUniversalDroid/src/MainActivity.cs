using Android.App;
using Android.OS;
using FidoUniversal.Droid.db;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(SQLiteDatabase_Android))]

namespace FidoUniversal.Droid
{
    /// <summary>
    /// The activity Android starts: it brings up Xamarin.Forms and shows the app.
    /// </summary>
    [Activity(MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
