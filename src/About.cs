/*
 * Shows an information screen with three actions. A text view carries a tappable link built from
 * the dtlink string resource. The masthead image opens the racetimer site in a browser. The OK
 * button closes the screen with a custom transition.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Webkit;

namespace ObteBex
{
	[Activity (Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class About : Activity
	{
		Button btnOK;
		TextView textView6;
		ImageView imageMasthead;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.About);

            btnOK = FindViewById<Button>(Resource.Id.btnOK);
            if (btnOK != null)
            {
                btnOK.Click += btnOK_Click;
            }

            textView6 = FindViewById <TextView>(Resource.Id.textView6);
            if (textView6 != null)
            {
                // The same resource string is both the href and the visible text of the anchor;
                // FromHtml turns the markup into styled text for the view.
                textView6.TextFormatted = Android.Text.Html.FromHtml("<a href='" + Resources.GetString(Resource.String.dtlink) + "'>" + Resources.GetString(Resource.String.dtlink) + "</a>");
            }

            imageMasthead = FindViewById<ImageView>(Resource.Id.imageMasthead);
            imageMasthead.Click += imageMasthead_Click;
		}

        void imageMasthead_Click(object sender, EventArgs e)
        {
            Intent i = new Intent(Intent.ActionView);
            i.SetData(Android.Net.Uri.Parse("http://www.racetimer.example"));
            StartActivity(i);
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            Finish();
            // Called right after Finish so that the closing screen uses these two animations
            // instead of the default ones.
            OverridePendingTransition(2130968576, 2130968578);
        }
	}
}
