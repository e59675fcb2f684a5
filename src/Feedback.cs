/*
 * Lets the user send a name, an e-mail address and a message. OK encodes them as a form body and
 * posts it to the feedback page of the racetimer site. A WebException during the post shows a
 * retry message and keeps the screen open. Otherwise a thank-you toast appears and the screen
 * closes, and Cancel closes it without sending.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Runtime;
using Android.OS;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Graphics;
using Android.Net;
using System.Net;
using System.Text;
using System.IO;

namespace ObteBex
{
	[Activity (Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class Feedback : Activity
	{
		Button btnOK;
		Button btnCancel;

		EditText txtName;
		EditText txtEmail;
		EditText txtMsg;

		ImageView imageMasthead;

		/// <summary>
		/// Wires the OK and Cancel buttons and the masthead, which opens the site as on the About
		/// and ComputerGame screens.
		/// </summary>
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.Feedback);

			btnOK = FindViewById<Button> (Resource.Id.btnOK);
			btnCancel = FindViewById<Button> (Resource.Id.btnCancel);

			txtName = FindViewById<EditText> (Resource.Id.txtName);
			txtEmail = FindViewById<EditText> (Resource.Id.txtEmail);
			txtMsg = FindViewById<EditText> (Resource.Id.txtMsg);

			if (btnOK != null)
			{
				btnOK.Click += btnOK_Click;
			}

			if (btnCancel != null)
			{
				btnCancel.Click += btnCancel_Click;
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

		void btnCancel_Click (object sender, EventArgs e)
		{
			// Unlike the other screens, no OverridePendingTransition follows, so the default
			// closing animation is used.
			Finish();
		}

		void btnOK_Click (object sender, EventArgs e)
		{
            // Each field is escaped, so characters such as & or = cannot split the form, and a
            // null Text is sent as an empty value; for example, "a&b" goes out as "a%26b".
            string postContent = "application=ObteBex"
                                + "&name=" + System.Uri.EscapeDataString(txtName.Text ?? "")
                                + "&email=" + System.Uri.EscapeDataString(txtEmail.Text ?? "")
                                + "&msg=" + System.Uri.EscapeDataString(txtMsg.Text ?? "");

            WebRequest webRequest = WebRequest.Create("http://www.racetimer.example/feedback/post.php");
            webRequest.Method = "POST";

            // The number of UTF-8 bytes, not of characters, sets how much is written.
            byte[] byteArray = Encoding.UTF8.GetBytes(postContent);
            webRequest.ContentType = "application/x-www-form-urlencoded";

            try
            {
                // GetRequestStream can also throw WebException when the host cannot be reached, so
                // it sits inside the try together with the response.
                Stream newStream = webRequest.GetRequestStream();
                newStream.Write(byteArray, 0, byteArray.Length);
                newStream.Close();

                // This runs on the UI thread and blocks until the server answers; a network failure
                // keeps the form open with a message, to be sent again.
                WebResponse webResponse = webRequest.GetResponse();
                // The response body is never read; with HttpWebRequest, an HTTP error status also
                // raises WebException and takes the retry path.
                webResponse.Close();
            }
            catch (WebException)
            {
                Toast.MakeText(Application, "Unable to send feedback.  Please try again.", ToastLength.Long).Show();
                return;
            }

            string text = "Thank you! Your time is appreciated";
            Toast.MakeText(Application, text, ToastLength.Long).Show();

            Finish();
		}
	}
}
