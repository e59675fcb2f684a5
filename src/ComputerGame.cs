/*
 * Collects the settings for a game against the computer: tree type, number of rounds, dial-in,
 * opponent dial-in and rollout. OnCreate fills the fields from values stored through
 * LocalRepository. It preselects the spinners by finding the saved labels in the lblRounds and
 * lblTreeTypes string arrays. Choosing a tree type toggles the dial-in fields and swaps the
 * rollout default between 0.290 and 0.190. OK hands the values to User.CreateComputerGame, saves
 * them as the new defaults and closes the screen; the repository is closed in OnDestroy.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.App;

namespace ObteBex
{
	[Activity (Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ComputerGame : Activity
	{
        ImageView imgMasthead;

		Button btnOK;
		Button btnCancel;

        Spinner spinTrees;
        Spinner spinRounds;

        EditText txtDialin;
        EditText txtOppDialin;
        EditText txtRollout;

        /// <summary>
        /// Opened in OnCreate and closed in OnDestroy; it holds the default_* preferences that are
        /// read at start and written on OK.
        /// </summary>
        LocalRepository repos;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.ComputerGame);

            imgMasthead = FindViewById<ImageView>(2131230740);
            if (imgMasthead != null)
            {
                imgMasthead.Click += imgMasthead_Click;
            }

            btnOK = FindViewById<Button>(Resource.Id.btnOK);
			btnCancel = FindViewById<Button>(Resource.Id.btnCancel);

            spinTrees = FindViewById<Spinner>(Resource.Id.spinTrees);
            spinTrees.ItemSelected += spinTrees_ItemSelected;

            spinRounds = FindViewById<Spinner>(Resource.Id.spinRounds);

            txtDialin = FindViewById<EditText>(Resource.Id.txtDialin);
            txtOppDialin = FindViewById<EditText>(Resource.Id.txtOppDialin);
            txtRollout = FindViewById<EditText>(Resource.Id.txtRollout);

			if (btnOK != null)
			{
				btnOK.Click += btnOK_Click;
			}

			if (btnCancel != null)
			{
				btnCancel.Click += btnCancel_Click;
			}

            // Must exist before the preference reads below, and stays open for the saves in
            // btnOK_Click.
            repos = new LocalRepository(this);

            txtDialin.Text = repos.GetPreference("default_dialin", "11.00");
            txtRollout.Text = repos.GetPreference("default_rollout", "0.290");

            string rounds = repos.GetPreference("default_rounds", "5");
            string tree = repos.GetPreference("default_tree", "Sportsman (0.500)");

            string[] roundsAry = Resources.GetStringArray(Resource.Array.lblRounds);
            int i1 = 0;
            // j1 starts at 1, so a saved rounds value that matches no entry selects the second
            // item; for example, a saved "7" absent from lblRounds gives position 1. If several
            // entries match, the last one wins.
            int j1 = 1;
            foreach (string s in roundsAry)
            {
                if (s.Equals(rounds))
                {
                    j1 = i1;
                }
                i1++;
            }
            
            spinRounds.SetSelection(j1);

            string[] treesAry = Resources.GetStringArray(Resource.Array.lblTreeTypes);
            int i = 0;
            // j starts at 0, so a saved tree label that matches no entry selects the first tree
            // type.
            int j = 0;
            foreach (string s in treesAry)
            {
                if (s.Equals(tree))
                {
                    j = i;
                }
                i++;
            }

            spinTrees.SetSelection(j);

            // Called here as well so the dial-in fields match the preselected tree from the start.
            SetDialinAvailability();
		}

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Uses the same animation pair as Cancel and OK, so every way of closing this screen
            // looks the same.
            OverridePendingTransition(2130968577, 2130968579);
        }

        protected override void OnDestroy()
        {
            if (repos != null)
            {
                repos.Close();
            }

            base.OnDestroy();
        }

        void spinTrees_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            SetDialinAvailability();

            // Only the two stock rollouts are swapped. Picking Pro turns 0.290 into 0.190, and
            // leaving Pro turns 0.190 back into 0.290. A value the user typed, such as 0.250, is
            // kept as it is.
            if (spinTrees.SelectedItem.ToString().Equals("Pro (0.400)") && txtRollout.Text.Equals("0.290"))
            {
                txtRollout.Text = "0.190";
            }
            else if (!spinTrees.SelectedItem.ToString().Equals("Pro (0.400)") && txtRollout.Text.Equals("0.190"))
            {
                txtRollout.Text = "0.290";
            }
        }

        /// <summary>
        /// Compares the selected label exactly against "Pro (0.400)"; it runs from OnCreate and
        /// from every tree selection.
        /// </summary>
        void SetDialinAvailability()
        {
            //disable the dialin if it's a "pro" tree type
            if (spinTrees.SelectedItem.ToString().Equals("Pro (0.400)"))
            {
                txtDialin.Enabled = false;
                txtOppDialin.Enabled = false;
            }
            else
            {
                txtDialin.Enabled = true;
                txtOppDialin.Enabled = true;
            }
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            Finish();
            OverridePendingTransition(2130968577, 2130968579);
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            User player = new User(this);

            // Passes the raw spinner labels and field texts without parsing them; the dial-in
            // texts go along even when Pro has disabled those fields.
            player.CreateComputerGame(spinTrees.SelectedItem.ToString(),
                                      spinRounds.SelectedItem.ToString(),
                                      txtDialin.Text,
                                      txtRollout.Text,
                                      txtOppDialin.Text);

            RunOnUiThread(() => Toast.MakeText(this.Application, "Successfully submitted request!", ToastLength.Long).Show());

            // The defaults are saved only on OK, so Cancel or Back keeps the previous values;
            // these are the keys OnCreate reads next time.
            repos.SetPreference("default_dialin", txtDialin.Text);
            repos.SetPreference("default_rollout", txtRollout.Text);
            repos.SetPreference("default_tree", spinTrees.SelectedItem.ToString());
            repos.SetPreference("default_rounds", spinRounds.SelectedItem.ToString());

            Finish();
            OverridePendingTransition(2130968577, 2130968579);
        }

        private void imgMasthead_Click(object sender, EventArgs e)
        {
            Intent i = new Intent(Intent.ActionView);
            i.SetData(Android.Net.Uri.Parse("http://www.racetimer.example"));
            StartActivity(i);
        }
	}
}
