/*
 * Sign-in screen with four ways forward: validate typed credentials, create an account, continue
 * as a guest, or cancel. Each successful path checks User.IsLoggedIn before starting MainActivity
 * with the forward transition, and this screen stays open beneath it. Account creation runs as a
 * child activity under REQ_ACK, and OnActivityResult acts only on an Ok result from it.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Preferences;
using Android.Telephony;
using Android.Media;
using Android.Net;

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = ScreenOrientation.Landscape)]
    public class LogInActivity : Activity
    {
		private EditText txtUsername;
		private EditText txtPassword;
		private Button btnOK;
		private Button btnCreate;
		private Button btnCancel;
		private Button btnGuest;
		ImageView imgMasthead;
		
		/// <summary>
		/// Request code for CreateAccount; OnActivityResult matches on it and ignores any other
		/// code.
		/// </summary>
		const int REQ_ACK = 0;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView (Resource.Layout.LogIn);

			txtUsername = FindViewById<EditText>(Resource.Id.txtUsername);
			txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
			btnOK = FindViewById<Button>(Resource.Id.btnOK);
			btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnCreate = FindViewById<Button>(Resource.Id.btnCreate);
            btnGuest = FindViewById<Button>(Resource.Id.btnGuest);
            imgMasthead = FindViewById<ImageView>(Resource.Id.imgMasthead);            
			
			if (imgMasthead != null)
			{
				imgMasthead.Click += new EventHandler(imgMasthead_Click);
			}
			
			if (btnOK != null)
			{
				btnOK.Click += new EventHandler(btnOK_Click);
			}			

			if (btnCancel != null)
			{
				btnCancel.Click += new EventHandler(btnCancel_Click);
			}			

			if (btnCreate != null)
			{
				btnCreate.Click += new EventHandler(btnCreate_Click);
			}		

			if (btnGuest != null)
			{
				btnGuest.Click += new EventHandler(btnGuest_Click);
			}						
        }

		
		private void btnCreate_Click(object sender, EventArgs e)
		{
			// Started for a result so that a newly created, already logged-in account goes
			// straight to MainActivity when CreateAccount returns Ok.
			StartActivityForResult(typeof(CreateAccount), REQ_ACK);
		}	

		private void btnGuest_Click(object sender, EventArgs e)
		{
			User u = new User(this);
			
			// When guest creation fails, nothing is shown and the screen stays.
			if (u.CreateGuestAccount())
			{
				RunOnUiThread(() =>  { ToastMe("Successfully logged in!"); } );
				
				// Login state is checked after the toast. If it is false, no screen opens even
				// though the success message was shown.
				if (u.IsLoggedIn)
				{
					StartActivity(typeof(MainActivity));
					this.OverridePendingTransition(Resource.Animation.anim20, Resource.Animation.anim22);				
				}
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			
			// A fresh User is read here, so the login state reflects what CreateAccount did in the
			// child screen.
			User u = new User(this);
			
			switch(requestCode)
			{
			case REQ_ACK:
			    // Both conditions are needed: a Canceled result, or Ok without a logged-in user,
			    // leaves the login form showing.
			    if (resultCode == Result.Ok && u.IsLoggedIn)
			    {
					StartActivity(typeof(MainActivity));
					this.OverridePendingTransition(Resource.Animation.anim20, Resource.Animation.anim22);				
			    }
			    break;
			}
		}
		
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Finish();
		}
		
		private void btnOK_Click(object sender, EventArgs e)
		{			
			User u = new User(this);
			
            // On bad credentials the fields keep their text so the user can correct them.
            if (!u.Validate(txtUsername.Text, txtPassword.Text))
            {
				RunOnUiThread(() =>  { ToastMe("Invalid account credentials"); } );				
                return;
            }
			
			RunOnUiThread(() =>  { ToastMe("Successfully logged in!"); } );
			
			if (u.IsLoggedIn)
			{
				StartActivity(typeof(MainActivity));
				this.OverridePendingTransition(Resource.Animation.anim20, Resource.Animation.anim22);				
			}
		}

		private void ToastMe(string msg)
		{
			// Every message uses the application context and the long duration.
			Toast.MakeText(this.Application, msg, ToastLength.Long).Show();
		}
		private void imgMasthead_Click(object sender, EventArgs e)
		{
		   var uri = Android.Net.Uri.Parse ("http://www.racing-app.example");
		   var intent = new Intent (Intent.ActionView, uri);
		   StartActivity (intent);
		}

    }
	
}
