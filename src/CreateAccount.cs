/*
 * Collects a username, email and password, registers a new account through User and logs it in
 * straight away. The result code it sets tells the calling screen whether to carry on: Ok after a
 * successful create, Canceled from the cancel button. A failed attempt leaves the form open for
 * another try.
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

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = ScreenOrientation.Landscape)]
    public class CreateAccount : Activity
    {
		private EditText txtUsername;
		private EditText txtEmail;
		private EditText txtPassword;
		private Button btnOK;
		private Button btnCancel;		
		
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.CreateAccount);
			
            txtUsername = FindViewById<EditText>(Resource.Id.txtUsername);
            txtEmail 	= FindViewById<EditText>(Resource.Id.txtEmail);
            txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            btnOK = FindViewById<Button>(Resource.Id.btnOK);
            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);			

			// A button missing from the layout is simply not wired, so the screen still opens.
			if (btnOK != null)
			{
				btnOK.Click += new EventHandler(btnOK_Click);
			}			

			if (btnCancel != null)
			{
				btnCancel.Click += new EventHandler(btnCancel_Click);
			}						
        }		
		
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Intent data = new Intent();
			// A Canceled result makes LogInActivity's result handler skip starting the main
			// screen.
			this.SetResult(Result.Canceled, data);
			Finish();
		}
		
		private void btnOK_Click(object sender, EventArgs e)
		{			
			User u = new User(this);
			// When the name or email is not available, a message says so and the screen stays.
			if (u.IsAvailable(txtUsername.Text, txtEmail.Text))
			{
                // The account is created only after the availability check passes. A false return
                // here shows its own message and keeps the typed values.
                if (u.CreateAccount(txtUsername.Text, txtEmail.Text, txtPassword.Text))
				{
					//automatically log in.
					u.Validate(txtUsername.Text, txtPassword.Text);
					
					RunOnUiThread(() =>  { Toast.MakeText(this.Application, "Account created!", ToastLength.Short).Show(); } );
					// The returned Intent carries no extras; the caller relies only on the Ok code
					// and on the login state set by Validate.
					Intent data = new Intent();
					this.SetResult(Result.Ok, data);
					Finish();					
				}
				else
				{
					RunOnUiThread(() =>  { Toast.MakeText(this.Application, "Unable to create account.  Please try a different username.",ToastLength.Long).Show(); } );
				}
			}
			else
			{
				RunOnUiThread(() =>  { Toast.MakeText(this.Application, "Username or email is taken.  Please try a different one.", ToastLength.Long).Show(); } );
			}
		}
    }		
}
