/*
 * Turns a list of GameResult records into rows for a ListView, reusing the ActiveGameGridItem
 * layout from the active-games list. Results are appended with Add and read back by position.
 * GetView fills in the type label, the opponent and the winner text, and it colours the row by the
 * result's status.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ObteBex
{	
    public class CustomResultListAdapter : BaseAdapter {
        /// <summary>
        /// Display order of the rows. GetView and GetItemAtPosition index it directly, so positions
        /// must be below Count.
        /// </summary>
        public List<GameResult> items;
        Activity context;

        public CustomResultListAdapter(Activity context)
        {
            this.context = context;
            items = new List<GameResult>();
        }

        public void Add(GameResult item)
        {	
            items.Add(item);
        }
		
		public override int Count
		{
			get { return items.Count; }
		}		

        public override Java.Lang.Object GetItem(int position)
        {
			// The position itself comes back as a Java object; callers get the GameResult through
			// GetItemAtPosition.
			return position;
        }

        public override long GetItemId(int position)
        {
			return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			GameResult item = items[position];
			
            // A recycled row is reused when offered, else a new one is inflated. Every text and
            // the background are reset below, so nothing carries over from the row's previous use.
            var view = (convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ActiveGameGridItem, parent, false)) as LinearLayout;

            TextView tvName = view.FindViewById(Resource.Id.grid_item_type) as TextView;
            TextView tvOpponent = view.FindViewById(Resource.Id.grid_item_opponent) as TextView;
            TextView tvStatus = view.FindViewById(Resource.Id.grid_item_status) as TextView;
            LinearLayout myBG = view.FindViewById<LinearLayout>(Resource.Id.ll1);
			
			// Only "sportsman_500" shows as Sportsman; any other type reads as Pro.
			string typeString = (item.Type.Equals("sportsman_500")) ? "Sportsman (0.500)" : "Pro (0.400)";
			
			tvName.SetText (typeString, TextView.BufferType.Normal);
            tvOpponent.SetText ("Opponent: " + item.Opponent, TextView.BufferType.Normal);

            // A status equal to the opponent's name means the opponent won, and the row turns
            // blue; any other status clears the colour a recycled row may still carry.
            if (item.Status.Equals(item.Opponent)) {
                myBG.SetBackgroundDrawable(context.Resources.GetDrawable(Resource.Drawable.active_bg_blue));
            } else if (item.Status.Equals("Declined")) {
                myBG.SetBackgroundDrawable(context.Resources.GetDrawable(Resource.Drawable.active_bg_gray));
            } else {
                myBG.SetBackgroundDrawable(null);
            }

            // The status is shown after the Winner label exactly as stored, so a declined game
            // reads "Winner: Declined".
            tvStatus.SetText ("Winner: " + item.Status, TextView.BufferType.Normal);

            return view;
        }

        public GameResult GetItemAtPosition(int position) {
			return items[position];
        }
    }
}
