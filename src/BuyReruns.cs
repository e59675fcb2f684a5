using System;

using Android.App;
using Android.OS;

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BuyReruns : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.BuyReruns);
        }
    }
}
