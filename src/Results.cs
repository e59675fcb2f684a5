/*
 * Lists the current user's game results. Tapping a finished game opens DetailedResults, and when
 * that screen returns Ok a rematch dialog shows whether the user won or lost. Answering Yes
 * submits the rematch through User.Rematch. The dialog, its context and the tapped result are kept
 * in static fields, because the static button handlers read them. This means an item click and
 * ShowRematchDialog must happen before either handler runs.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Results : Activity
    {
      /// <summary>
      /// Static so btnYes_Click and btnNo_Click, which are static, can reach the open dialog and
      /// the context it was built with.
      /// </summary>
      private static Dialog dialog;
      private static Context parent;

      /// <summary>
      /// Set on each item click and read after DetailedResults returns and again when a rematch is
      /// submitted.
      /// </summary>
      private static GameResult selectedResult;
      private CustomResultListAdapter lvResultsAA;
      private ListView lvResults;

      private User _user;
      private GameManager _gm;

      /// <summary>
      /// Request code for DetailedResults; its Ok (Rematch) brings up the rematch prompt.
      /// </summary>
      const int REQ_DETAILS = 0;

      protected override void OnCreate(Bundle bundle)
      {
        base.OnCreate(bundle);
        SetContentView(Resource.Layout.Results);

        this.lvResults = FindViewById<ListView>(Resource.Id.lvResults);
        _user = new User(this);

        // Results are loaded once in OnCreate; the list is not reloaded after a rematch.
        _gm = _user.GetGameStats();
        List<GameResult> games = _gm.GetResults();

        lvResultsAA = new CustomResultListAdapter(this);
        for (int i = 0; i < games.Count; i++)
        {
          lvResultsAA.Add(games[i]);
        }

        if (this.lvResults != null)
        {
          this.lvResults.Adapter = lvResultsAA;
          lvResultsAA.NotifyDataSetChanged();
          this.lvResults.ItemClick += new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(lvResults_ItemClick);
        }
      }

      public override void OnBackPressed()
      {
        base.OnBackPressed();
        OverridePendingTransition(Resource.Animation.enter_opp, Resource.Animation.exit_opp);  
      }

      private void lvResults_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
      {

        selectedResult = lvResultsAA.GetItemAtPosition(e.Position);

        // An empty status marks a game still waiting on the opponent, so no detail screen is
        // opened for it.
        if (selectedResult.Status.Equals(""))
        {
          RunOnUiThread(() => Toast.MakeText(Application, "Waiting on Opponent", ToastLength.Short).Show());
          return;
        }

        Intent intent = new Intent(this, typeof(DetailedResults));
        intent.PutExtra("game_ref", selectedResult.GameRef);
        intent.PutExtra("guid", selectedResult.Guid);
        RunOnUiThread(() => 
          {
            this.StartActivityForResult(intent, REQ_DETAILS);
            OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);  
          }
        );

      }

      protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
      {
        base.OnActivityResult(requestCode, resultCode, data);

        // A status equal to the opponent's name means the opponent won.
        if (requestCode == REQ_DETAILS && resultCode == Result.Ok)
        {
          // For example, if Status holds the same name as Opponent, winner is false and the dialog
          // shows the loser image and "You Lost"; any other status counts as a win.
          ShowRematchDialog(this, !selectedResult.Status.Equals(selectedResult.Opponent));
        }
      }

      private void ShowRematchDialog(Context context, bool winner)
      {
        dialog = new Dialog(context);
        parent = context;

        dialog.SetTitle("Rematch?");
        LinearLayout ll = new LinearLayout(context);
        ll.Orientation = Orientation.Vertical;
        ll.SetGravity(GravityFlags.Center);

        // The views use this activity as their context, while the dialog uses the context passed
        // in; Results passes itself, so both are the same.
        ImageView img = new ImageView(this);
        if (winner)
          img.SetImageResource(Resource.Drawable.winner1x150);
        else
          img.SetImageResource(Resource.Drawable.loser1x150);

        ll.AddView(img);

        TextView tv = new TextView(this);
        tv.SetTextSize(ComplexUnitType.Px, 24f);
        tv.Text = winner ? "You Won!" : "You Lost";
        ll.AddView(tv);

        TextView tv2 = new TextView(this);
        tv2.Text = "Would you like to have a rematch?";
        tv2.SetPadding(4, 0, 4, 10);
        ll.AddView(tv2);

        Button btnYes = new Button(this);
        btnYes.Text = "Yes!";
        btnYes.Click += new EventHandler(btnYes_Click);
        ll.AddView(btnYes);

        Button btnNo = new Button(this);
        btnNo.Text = "No, thanks";
        btnNo.Click += new EventHandler(btnNo_Click);
        ll.AddView(btnNo);

        dialog.SetContentView(ll);
        dialog.Show();

      }

      public static void btnYes_Click(object sender, EventArgs e)
      {
        // Uses the static parent and selectedResult stored by the latest click and dialog, not
        // anything from sender.
        User user = new User(parent);
        // The toast is shown before Rematch is called, so it appears even if that call later
        // throws.
        Toast.MakeText(parent, "Rematch submitted!", ToastLength.Long).Show();
        user.Rematch(selectedResult);
        dialog.Dismiss();
      }

      public static void btnNo_Click(object sender, EventArgs e)
      {
        dialog.Dismiss();
      }
      
    }
}
