/*
 * Counts the user's won games and looks for a perfect light, then shows or hides five award images
 * to match. It reads every stored result from the GameManager that User.GetGameStats returns. A
 * result with a non-empty status counts as a win unless the status is "Declined" or equals the
 * opponent's name. Each finished result's rounds are then fetched by its Guid and GameRef and
 * checked for a reaction of exactly "0.000". The award images are cumulative, so 12 wins show both
 * the 5 and the 10 award.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ObteBex
{
    /// <summary>
    /// Shows the awards earned so far: 5, 10, 25 and 50 games won, and a perfect light (a 0.000
    /// reaction in a finished game); the others are gone.
    /// </summary>
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Badges : Activity
    {
        /// <summary>
        /// Each award image ends OnCreate either Visible or Gone, and a Gone image takes no space
        /// in the layout.
        /// </summary>
        ImageView img5win;
        ImageView img10win;
        ImageView img25win;
        ImageView img50win;
        ImageView imgperflight;

        private User _user;
        private GameManager _gm;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Badges);

            img5win = FindViewById<ImageView>(Resource.Id.img5win);
            img10win = FindViewById<ImageView>(Resource.Id.img10win);
            img25win = FindViewById<ImageView>(Resource.Id.img25win);
            img50win = FindViewById<ImageView>(Resource.Id.img50win);
            imgperflight = FindViewById<ImageView>(Resource.Id.imgperflight);

            _user = new User(this);
            _gm = _user.GetGameStats();
            List<GameResult> results = _gm.GetResults();

            int wins = 0;
            bool perfectLight = false;
            foreach (GameResult result in results)
            {
                // An empty status means the game is not finished yet.
                if (result.Status.Equals(""))
                {
                    continue;
                }

                // A status of "Declined", or one equal to result.Opponent, is not a win; any other
                // non-empty status is.
                if (!result.Status.Equals("Declined") && !result.Status.Equals(result.Opponent))
                {
                    wins++;
                }

                // Rounds are checked for every finished game, won or not. The test is a plain
                // string comparison, so a reaction written as "0.0" would not match.
                foreach (GameRoundSummary round in _gm.GetDetails(result.Guid, result.GameRef))
                {
                    if (round.MyReaction.Equals("0.000"))
                    {
                        perfectLight = true;
                    }
                }
            }

            // With 27 wins, for example, the 5, 10 and 25 awards show and the 50 award is Gone.
            img5win.Visibility = (wins >= 5) ? ViewStates.Visible : ViewStates.Gone;
            img10win.Visibility = (wins >= 10) ? ViewStates.Visible : ViewStates.Gone;
            img25win.Visibility = (wins >= 25) ? ViewStates.Visible : ViewStates.Gone;
            img50win.Visibility = (wins >= 50) ? ViewStates.Visible : ViewStates.Gone;
            imgperflight.Visibility = perfectLight ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
