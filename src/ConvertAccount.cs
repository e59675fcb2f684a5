/*
 * Turns the current account into one with a username, email and password. OK first asks User
 * whether the username and email are available, then asks it to convert the account. Success shows
 * a toast and closes the screen. A taken name or a failed conversion shows a toast and keeps the
 * form open for another try, and Cancel just closes.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ConvertAccount : Activity
    {
		private EditText txtUsername;
		private EditText txtEmail;
		private EditText txtPassword;
		private Button btnOK;
		private Button btnCancel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ConvertAccount);

            txtUsername = FindViewById<EditText>(Resource.Id.txtUsername);
            txtEmail 	= FindViewById<EditText>(Resource.Id.txtEmail);
            txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            btnOK = FindViewById<Button>(Resource.Id.btnOK);
            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);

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
			Finish();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			User u = new User(this);
			// Username and email are checked in one call, so the message below cannot say which of
			// the two is taken.
			if (u.IsAvailable(txtUsername.Text, txtEmail.Text))
			{
                if (u.ConvertAccount(txtUsername.Text, txtEmail.Text, txtPassword.Text))
				{
					// Finish runs right after the toast is queued. The toast is made on the
					// Application context rather than on this activity.
					RunOnUiThread(() =>  { Toast.MakeText(this.Application, "Account converted!", ToastLength.Short).Show(); } );
					Finish();
				}
				else
				{
					RunOnUiThread(() =>  { Toast.MakeText(this.Application, "Unable to convert account.  Please try again.", ToastLength.Long).Show(); } );
				}
			}
			else
			{
				RunOnUiThread(() =>  { Toast.MakeText(this.Application, "Username or email is taken.  Please try a different one.", ToastLength.Long).Show(); } );
			}
		}
    }
}
