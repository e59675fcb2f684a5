/*
 * Lists the games the user has been invited to and opens InviteDetails for the one tapped. Like
 * the active-games screen, it rebuilds a CustomActiveListAdapter from GameManager.GetInvites on
 * create and on every resume. Once no invitations remain, it closes itself with the forward
 * transition. Every row can be tapped whatever its turn flag, though the adapter still tints rows
 * green or gray by that flag.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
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
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class Invitations : Activity
    {
        private ListView lvInvites;
		/// <summary>
		/// Replaced on each SetupGames call. The click handler reads the tapped game from whichever
		/// adapter is current.
		/// </summary>
		CustomActiveListAdapter lvInvitesAA;
		User _user;
		GameManager _gm;		
		
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView (Resource.Layout.Invitations);
			
            lvInvites = FindViewById<ListView>(Resource.Id.lvInvites);
            lvInvites.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lvInvites_ItemClick);			


            SetupGames();
        }
			
		private void SetupGames()
		{
			_user = new User(this);
			_gm = _user.GetGameStats();
			List<ObteBexGame> invites = _gm.GetInvites();
				
			lvInvitesAA = new CustomActiveListAdapter(this);
			for (int i = 0; i < invites.Count; i++) 
			{
            	lvInvitesAA.Add(invites[i]);
			}
			
            if (lvInvites != null)
            {
                lvInvites.Adapter = lvInvitesAA;
                lvInvitesAA.NotifyDataSetChanged();	
            }
			
			// Closing on an empty list also covers the return from InviteDetails. After the last
			// invite is accepted, OnResume finds none and this screen closes as well.
			if (lvInvitesAA.Count == 0)
			{
				Finish();
				// Unlike the active-games screen, closing on an empty list here plays the opening
				// transition pair.
				this.OverridePendingTransition(Resource.Animation.anim20, Resource.Animation.anim22);				
			}				
				
			
		}

			
		void lvInvites_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
            ObteBexGame item = lvInvitesAA.GetItemAtPosition(e.Position);
			// Unlike the active-games list, there is no turn check before opening the details.
			Intent theIntent = new Intent(this, typeof(InviteDetails));

			// The game goes to InviteDetails as XML under "game", which that screen deserializes
			// as ObteBexGame.
			System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(item.GetType());
			string xml = "";
            using (var textWriter = new System.IO.StringWriter()) 
            {
                xmlSerializer.Serialize(textWriter, item);
                xml = textWriter.ToString();
            }
			
            theIntent.PutExtra("game", xml);

            this.StartActivity(theIntent);
			
			this.OverridePendingTransition(Resource.Animation.anim20, Resource.Animation.anim22);
		}
		
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            this.OverridePendingTransition(Resource.Animation.anim21, Resource.Animation.anim23);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // OnResume also follows OnCreate, so the list is loaded twice at launch and reloaded
            // after InviteDetails closes.
            SetupGames();
        }		

    }		
}
