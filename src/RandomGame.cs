/*
 * Shows the form for requesting a random game. Dial-in, rollout, tree and rounds are pre-filled
 * from stored preferences, and changing the tree keeps the dial-in field and the rollout value
 * consistent with it. OK passes the four values to User.CreateRandomGame, saves them back as the
 * new defaults, and closes the screen.
 */
using System;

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
    public class RandomGame : Activity
    {
      private ImageView imgMasthead;
      private Button btnOK, btnCancel;
      private Spinner spinTrees, spinRounds;
      private EditText txtDialin, txtRollout;
      private LocalRepository repos;

      protected override void OnCreate(Bundle bundle)
      {
        base.OnCreate(bundle);
        SetContentView(Resource.Layout.RandomGame);
        
        this.imgMasthead = FindViewById<ImageView>(Resource.Id.imgMasthead);
        if (imgMasthead != null)
          this.imgMasthead.Click += new EventHandler(imgMasthead_Click);

        this.btnOK = FindViewById<Button>(Resource.Id.btnOK);
        this.btnCancel = FindViewById<Button>(Resource.Id.btnCancel);

        this.spinTrees = FindViewById<Spinner>(Resource.Id.spinTrees);
        this.spinTrees.ItemSelected += new EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(spinTrees_ItemSelected);

        this.spinRounds = FindViewById<Spinner>(Resource.Id.spinRounds);

        this.txtDialin = FindViewById<EditText>(Resource.Id.txtDialin);

        this.txtRollout = FindViewById<EditText>(Resource.Id.txtRollout);

        if (this.btnOK != null)
          this.btnOK.Click += new EventHandler(btnOK_Click);

        if (this.btnCancel != null)
          this.btnCancel.Click += new EventHandler(btnCancel_Click);

        // The repository stays open for the activity's lifetime and is closed in OnDestroy.
        repos = new LocalRepository(this);

        this.txtDialin.Text = repos.GetPreference("default_dialin", "11.00");
        this.txtRollout.Text = repos.GetPreference("default_rollout", "0.290");

        string rounds = repos.GetPreference("default_rounds", "5");
        string tree = repos.GetPreference("default_tree", "Sportsman (0.500)");

        string[] roundsAry = Resources.GetStringArray(Resource.Array.lblRounds);
        // Index search over the rounds labels: if the stored value matches no entry, q keeps its
        // start value 1, so the second entry is selected. For example, with labels {"3","5","7"}
        // and a stored "9", the spinner shows "5".
        int p = 0;
        int q = 1;
        foreach (string s in roundsAry)
        {
          if (s.Equals(rounds))
            q = p;
          p++;
        }
        this.spinRounds.SetSelection(q);

        string[] treesAry = Resources.GetStringArray(Resource.Array.lblTreeTypes);
        p = 0;
        // For trees the fallback is index 0, the first entry in the array.
        q = 0;
        foreach (string s in treesAry)
        {
          if (s.Equals(tree))
            q = p;
          p++;
        }
        this.spinTrees.SetSelection(q);
        // Called explicitly because the dial-in state must match the restored tree even before any
        // selection event is handled.
        SetDialinAvailability();
      }

      protected override void OnDestroy()
      {
        if (repos != null)
          repos.Close();

        base.OnDestroy();
      }

      private void spinTrees_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
      {
        SetDialinAvailability();

        // Only the two stock rollout values are swapped: choosing Pro turns "0.290" into "0.190",
        // leaving Pro turns "0.190" back into "0.290", and any value the user typed, such as
        // "0.250", is left untouched.
        if (this.spinTrees.SelectedItem.ToString().Equals("Pro (0.400)") && this.txtRollout.Text.Equals("0.290"))
          this.txtRollout.Text = "0.190";
        else if (!this.spinTrees.SelectedItem.ToString().Equals("Pro (0.400)") && this.txtRollout.Text.Equals("0.190"))
          this.txtRollout.Text = "0.290";
      }

      private void SetDialinAvailability()
      {
        // Dial-in is disabled only for the exact label "Pro (0.400)"; every other tree enables it.
        if (this.spinTrees.SelectedItem.ToString().Equals("Pro (0.400)"))
          this.txtDialin.Enabled = false;
        else
          this.txtDialin.Enabled = true;
      }

      private void btnCancel_Click(object sender, EventArgs e)
      {
        this.Finish();
      }

      private void btnOK_Click(object sender, EventArgs e)
      {
        User user = new User(this);
        // Values go through as raw strings; the text fields are not parsed or range-checked here.
        user.CreateRandomGame(this.spinTrees.SelectedItem.ToString(), this.spinRounds.SelectedItem.ToString(), this.txtDialin.Text, this.txtRollout.Text);


        // The confirmation is shown once CreateRandomGame returns without throwing.
        RunOnUiThread(() => Toast.MakeText(this.Application, "Successfully submitted request!", ToastLength.Long).Show());

        // Saved after submission, so the next visit starts with these choices; SetPreference trims
        // the text fields' values.
        repos.SetPreference("default_dialin", this.txtDialin.Text);
        repos.SetPreference("default_rollout", this.txtRollout.Text);
        repos.SetPreference("default_tree", this.spinTrees.SelectedItem.ToString());
        repos.SetPreference("default_rounds", this.spinRounds.SelectedItem.ToString());

        this.Finish();
        // Called right after Finish so that the closing transition uses these animations.
        OverridePendingTransition(Resource.Animation.enter_opp, Resource.Animation.exit_opp);   

      }

      private void imgMasthead_Click(object sender, EventArgs e)
      {
        // Opens the masthead link with whatever app handles an ActionView intent for it.
        Intent sendIntent = new Intent(Intent.ActionView);
        sendIntent.SetData(Android.Net.Uri.Parse("http://www.racing-portal.example"));
        this.StartActivity(sendIntent);
      }
    }
}
