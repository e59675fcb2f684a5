/*
 * Shows the rounds of one game, which is found by the "guid" and "game_ref" extras, in a ListView
 * through CustomRoundListAdapter. Rematch sets Result.Ok before finishing, while leaving by Back
 * keeps the default Canceled result, and the caller can tell the two apart that way. The adapter
 * keeps its own list of rounds and builds each row from the RoundGridItem layout, reusing a
 * recycled row when the list offers one.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ObteBex
{
    /// <summary>
    /// Lists a finished game's rounds; Rematch closes it with Ok so Results can offer the rematch.
    /// </summary>
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DetailedResults : Activity
    {
        private ListView lvDetailedResults;
        private Button btnRematch;
        private CustomRoundListAdapter lvDetailsAA;

        private User _user;
        private GameManager _gm;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.DetailedResults);

            string game_ref = Intent.GetStringExtra("game_ref");
            string guid = Intent.GetStringExtra("guid");

            lvDetailedResults = FindViewById<ListView>(Resource.Id.lvDetailedResults);
            btnRematch = FindViewById<Button>(Resource.Id.btnRematch);

            _user = new User(this);
            _gm = _user.GetGameStats();
            // The rounds are copied into the adapter one by one, so a later change to this list
            // does not reach the screen.
            List<GameRoundSummary> rounds = _gm.GetDetails(guid, game_ref);

            lvDetailsAA = new CustomRoundListAdapter(this);
            for (int i = 0; i < rounds.Count; i++)
            {
                lvDetailsAA.Add(rounds[i]);
            }

            if (lvDetailedResults != null)
            {
                lvDetailedResults.Adapter = lvDetailsAA;
                // The adapter is attached only after it has been filled, and the notify makes the
                // list draw the rows it now holds.
                lvDetailsAA.NotifyDataSetChanged();
            }

            if (btnRematch != null)
            {
                btnRematch.Click += new EventHandler(btnRematch_Click);
            }
        }

        private void btnRematch_Click(object sender, EventArgs e)
        {
            // Ok is the only result this screen sets, and it is what tells the caller a rematch
            // was asked for.
            this.SetResult(Result.Ok);
            Finish();
        }
    }

    /// <summary>
    /// Shows GameRoundSummary rows: the round and its winner, then both reactions.
    /// </summary>
    public class CustomRoundListAdapter : BaseAdapter {
        /// <summary>
        /// Filled only through Add; Count and GetView read it directly.
        /// </summary>
        public List<GameRoundSummary> items;
        Activity context;

        public CustomRoundListAdapter(Activity context)
        {
            this.context = context;
            items = new List<GameRoundSummary>();
        }

        public void Add(GameRoundSummary item)
        {
            items.Add(item);
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the position itself, not the round, so a caller that needs the round must
            // read items[position].
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            GameRoundSummary item = items[position];

            // convertView is a row the ListView is recycling. It is reused when present; otherwise
            // a new RoundGridItem row is inflated without being attached, because the list
            // attaches it.
            var view = (convertView ?? context.LayoutInflater.Inflate(Resource.Layout.RoundGridItem, parent, false)) as LinearLayout;

            TextView tvWinner = view.FindViewById(Resource.Id.grid_winner) as TextView;
            TextView tvUser1 = view.FindViewById(Resource.Id.grid_user1) as TextView;
            TextView tvUser2 = view.FindViewById(Resource.Id.grid_user2) as TextView;

            // Every recycled row's three texts are overwritten here, so no text from an earlier
            // round is left on screen.
            tvWinner.SetText ("Round " + item.Round + " Winner: " + item.Winner, TextView.BufferType.Normal);
            tvUser1.SetText ("You: " + item.MyReaction, TextView.BufferType.Normal);
            tvUser2.SetText (item.Opponent + ": " + item.OppReaction, TextView.BufferType.Normal);

            return view;
        }
    }
}
