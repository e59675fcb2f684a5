/*
 * Lists the signed-in user's current games and sends a tap on one to the next screen. ActiveGames
 * builds a fresh CustomActiveListAdapter from the GameManager that User hands back, both when
 * created and again in every OnResume, and it closes itself when there are no games. A tap is
 * acted on only when it is the player's turn. The game is then serialized to XML and passed under
 * the "game" extra to either PracticeTree or BuyReruns, chosen by the rerun count for the current
 * user. CustomActiveListAdapter draws each game as a row whose background shows whose turn it is.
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
    public class ActiveGames : Activity
    {
		/// <summary>
		/// Rebuilt on every SetupGames call. The click handler reads games from it by position, so
		/// it must be the adapter currently attached to lvResults.
		/// </summary>
		CustomActiveListAdapter lvResultsAA;
        ListView lvResults;
		User _user;
		GameManager _gm;
		
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView (Resource.Layout.ActiveGames);
			
			lvResults = FindViewById<ListView>(Resource.Id.lvResults);
			// The handler is attached once here, while SetupGames may swap the adapter many times;
			// it looks up the tapped row through the lvResultsAA field, so it always sees the
			// current list.
			lvResults.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(lvResults_ItemClick);
			
            SetupGames();
        }		
		
		private void SetupGames()
		{
			_user = new User(this);
			
			// A new User and GameManager are fetched on each call, so the list shows whatever
			// GetGameStats returns at that moment.
			_gm = _user.GetGameStats();
			List<ObteBexGame> games = _gm.GetGames();
				
			lvResultsAA = new CustomActiveListAdapter(this);
			for (int i = 0; i < games.Count; i++) 
			{
            	lvResultsAA.Add(games[i]);
			}
			
            if (lvResults != null)
            {
                lvResults.Adapter = lvResultsAA;
                lvResultsAA.NotifyDataSetChanged();	
            }
			

			
			// With no games the screen closes itself. Because OnResume also calls SetupGames, it
			// also closes on return once the last game is gone.
			if (lvResultsAA.Count == 0)
			{
				Finish();
			}
				
			
		}



        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Plays the reverse of the anim20/anim22 pair used when screens open.
            this.OverridePendingTransition(Resource.Animation.anim21, Resource.Animation.anim23);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // OnResume also runs right after OnCreate, so the list is built twice on launch and
            // rebuilt whenever the user comes back from a game screen.
            SetupGames();
        }
		
		void lvResults_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
            ObteBexGame item = lvResultsAA.GetItemAtPosition(e.Position);
			if (item.MyTurn)
			{
				Intent theIntent = null;

				User u = new User(this);
				// The rerun count is read for this user's reference, and its value picks the
				// target screen below.
				int reruns = item.GetReruns(u.UserRef);
				
				// A positive count or -1 opens practice, and guests go there whatever the count.
				// For example, a non-guest with 3 reruns plays, while one with 0 is sent to buy
				// more.
				if (reruns > 0 || reruns == -1 || u.IsGuest())
				{
					theIntent = new Intent(this, typeof(PracticeTree));
				
					// The whole game object travels as XML text in the intent, which the next
					// screen has to deserialize with the same type.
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

					return;
				}
				
				// Reached only for non-guests with exactly 0 reruns. Any negative count other than
				// -1 falls through, and the tap does nothing.
				if (reruns == 0)
				{
					theIntent = new Intent(this, typeof(BuyReruns));
				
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

					return;
					
				}
				
			}
			else
			{
				RunOnUiThread(() =>
				{
					Toast.MakeText(this.Application, "It is not your turn!", ToastLength.Long).Show();
				});
			}
		}

    }

    /// <summary>
    /// Shows ObteBexGame rows, highlighting the rows where it is the user's turn.
    /// </summary>
    public class CustomActiveListAdapter : BaseAdapter {
        /// <summary>
        /// Rows in display order. Positions passed to GetView and GetItemAtPosition index straight
        /// into this list, so they must be below Count.
        /// </summary>
        public List<ObteBexGame> items;
        Activity context;
		

        public CustomActiveListAdapter(Activity context)
        {
        	this.context = context;
            items = new List<ObteBexGame>();
        }		

        public void Add(ObteBexGame item)
        {	
            items.Add(item);
        }
		
		public override int Count
		{
			get { return items.Count; }
		}		

        /// <summary>
        /// Returns the position itself, wrapped as a Java object; the game for a row comes from
        /// GetItemAtPosition instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
			return position;
        }

        public override long GetItemId(int position)
        {
			return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			ObteBexGame item = items[position];
			
            // A recycled row is reused when Android offers one, otherwise ActiveGameGridItem is
            // inflated. Every field below is rewritten, so no text from a previous game remains.
            var view = (convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ActiveGameGridItem, parent, false)) as LinearLayout;		

            TextView tvName = view.FindViewById(Resource.Id.grid_item_type) as TextView;
            TextView tvOpponent = view.FindViewById(Resource.Id.grid_item_opponent) as TextView;
            TextView tvDialin = view.FindViewById(Resource.Id.grid_item_status) as TextView;
            LinearLayout myBG = view.FindViewById(Resource.Id.ll1) as LinearLayout;

            // Only the exact type "sportsman_500" is labelled Sportsman; every other type,
            // including unknown ones, shows as Pro.
            string typeString = (item.Type.Equals("sportsman_500")) ? "Sportsman (0.500)" : "Pro (0.400)";
			
			tvName.SetText (typeString, TextView.BufferType.Normal);
            tvOpponent.SetText ("Opponent: " + item.Opponent, TextView.BufferType.Normal);

            // F2 gives two decimals, so a dial-in of 7.5 reads "Dialin: 7.50".
            tvDialin.SetText ("Dialin: " + item.MyDialin.ToString("F2"), TextView.BufferType.Normal);

            // Both branches set a background, which keeps a recycled row from showing the previous
            // game's turn colour.
            if (item.MyTurn) {
                myBG.SetBackgroundDrawable(context.Resources.GetDrawable(Resource.Drawable.active_bg_green));
            } else {
                myBG.SetBackgroundDrawable(context.Resources.GetDrawable(Resource.Drawable.active_bg_gray));
            }
	
            return view;
        }

        public ObteBexGame GetItemAtPosition(int position) {
			return items[position];
        }
    }
}
