/*
 * Shows one invitation and lets the user accept it with their own dial-in and rollout. The game
 * arrives as XML under the "game" extra and is deserialized into _game, whose fields fill the
 * form. OK parses the two numbers, writes them back into _game and passes it to
 * GameManager.AcceptGame before closing. The tree label decides whether the dial-in box can be
 * edited, and the masthead image opens a web page.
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
    public class InviteDetails : Activity
    {
		ImageView imgMasthead;
		private Button btnOK;
		private Button btnCancel;		
        private TextView txtTree;
        private TextView txtRounds;
        private EditText txtDialin;
        private EditText txtRollout;
        private TextView txtOpponent;
		/// <summary>
		/// Set only when the intent carries the "game" extra. OK writes the entered values into
		/// this same object before accepting it.
		/// </summary>
		ObteBexGame _game;
		
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.InviteDetails);
			
            Intent current = Intent;

                                    if (current.HasExtra("game"))
                                    {
                                        string xml = current.GetStringExtra("game");
                                        // The type given here must match what the sending screen
                                        // serialized, which is ObteBexGame.
                                        var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ObteBexGame));
                                        using (System.IO.TextReader read = new System.IO.StringReader(xml)) 
                                        {
                                            this._game = (ObteBexGame)xmlSerializer.Deserialize(read);
                                        }
                                    }			
			
			 imgMasthead = FindViewById<ImageView>(Resource.Id.imgMasthead);
             txtDialin = FindViewById<EditText>(Resource.Id.txtDialin);
             txtRollout = FindViewById<EditText>(Resource.Id.txtRollout);
             txtTree = FindViewById<TextView>(Resource.Id.txtTree);
             txtRounds = FindViewById<TextView>(Resource.Id.txtRounds);

            if (imgMasthead != null)
            {
             	imgMasthead.Click += new EventHandler(imgMasthead_Click);
            }

             txtOpponent = FindViewById<TextView>(Resource.Id.txtOpponent);
			
			if (this._game != null)
			{
    			// F2 and F3 fix the decimals, so a dial-in of 7.5 shows as "7.50" and a rollout of
    			// 0.2 shows as "0.200".
    			txtDialin.Text = this._game.MyDialin.ToString("F2");
    			txtRollout.Text = this._game.MyRollout.ToString("F3");
    			// Any type other than "sportsman_500" is shown as Pro.
    			txtTree.Text = (this._game.Type.Equals("sportsman_500")) ? "Sportsman (0.500)" : "Pro (0.400)";
    			txtRounds.Text = this._game.Rounds.ToString();
				txtOpponent.Text = this._game.Opponent;
			}
			
			//disable dial-in if its a pro tree
			if (txtTree.Text.Equals("Pro (0.400)")) {
				// This compares against the exact label set above, so changing that string means
				// changing this one too. The locked box still holds the game's dial-in, which OK
				// reads back.
				txtDialin.Enabled = false;
			} else {
				txtDialin.Enabled = true;
			}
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
			GameManager gm = u.GetGameStats();
			
			double dialin, rollout;
			// Both boxes must parse. TryParse without a culture uses the device's current number
			// format. On failure a message shows and nothing is saved.
			if (!double.TryParse(txtDialin.Text, out dialin) || !double.TryParse(txtRollout.Text, out rollout))
			{
				Toast.MakeText(Application, "Please enter a dial-in and a rollout.", ToastLength.Long).Show();
				return;
			}
			_game.MyDialin = dialin;
			_game.MyRollout = rollout;
			
			// Both values are already set on _game, so AcceptGame receives the user's entries.
			gm.AcceptGame(_game);


			// Closing returns to Invitations, whose OnResume reloads the list and closes that
			// screen if this was the last invite.
			Finish();

		}	
		
		private void imgMasthead_Click(object sender, EventArgs e)
		{
		   // ACTION_VIEW hands the address to whatever app on the device handles web links.
		   var uri = Android.Net.Uri.Parse ("http://www.racing-app.example");
		   var intent = new Intent (Intent.ActionView, uri);
		   StartActivity (intent);
		}
    }		
}
