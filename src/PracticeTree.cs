/*
 * Runs a drag-racing start tree for the game's current round and measures the user's launch from
 * it. OnCreate rebuilds the game from the "game" extra. From the user's lane ("left" or any other
 * value), it labels both lanes and binds the nine bulb views on the user's side. Go does different
 * things by state: while the tree runs it launches; when idle it starts a round, or closes the
 * screen once CurrentRound is past Rounds. StartTree records when green is due and starts a thread
 * that lights the bulbs. Launch measures against that time plus rollout, shows red or green, posts
 * the round, and shows Rerun when the post allows it.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PracticeTree : Activity
    {
        TextView txtRound;
        TextView txtLane1;
        TextView txtLane2;
        TextView txtDial1;
        TextView txtDial2;
        TextView lblReaction;
        Button btnGo;
        Button btnRerun;

        // the bulbs of the user's lane
        ImageView pres1;
        ImageView pres2;
        ImageView s1;
        ImageView s2;
        ImageView y1;
        ImageView y2;
        ImageView y3;
        ImageView g;
        ImageView r;

        ObteBexGame _game;
        User _user;
        /// <summary>
        /// The thread of the round being run. Light compares against it, so once it is set to null
        /// or replaced, an older thread can no longer light bulbs.
        /// </summary>
        Thread _tree;
        /// <summary>
        /// True from StartTree until Launch, and it decides whether Go launches or starts a round.
        /// </summary>
        bool _running;
        /// <summary>
        /// Passed to PostRound to mark the round being posted as a rerun.
        /// </summary>
        bool _rerun;
        /// <summary>
        /// When green is due. Launch measures from this time, so a launch before green gives a
        /// negative time before rollout is added.
        /// </summary>
        DateTime _greenTime;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PracticeTree);

            Intent current = Intent;

            if (current.HasExtra("game"))
            {
                string xml = current.GetStringExtra("game");
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ObteBexGame));
                using (System.IO.TextReader read = new System.IO.StringReader(xml))
                {
                    this._game = (ObteBexGame)xmlSerializer.Deserialize(read);
                }
            }

            _user = new User(this);

            txtRound = FindViewById<TextView>(Resource.Id.txtRound);
            txtLane1 = FindViewById<TextView>(Resource.Id.txtLane1);
            txtLane2 = FindViewById<TextView>(Resource.Id.txtLane2);
            txtDial1 = FindViewById<TextView>(Resource.Id.txtDial1);
            txtDial2 = FindViewById<TextView>(Resource.Id.txtDial2);
            lblReaction = FindViewById<TextView>(Resource.Id.lblReaction);
            btnGo = FindViewById<Button>(Resource.Id.btnGo);
            btnRerun = FindViewById<Button>(Resource.Id.btnRerun);

            // Shown at once so the round number is visible before Go is first pressed.
            txtRound.Text = "Round " + _game.CurrentRound.ToString() + " of " + _game.Rounds.ToString();

            // Only the user's lane gets bulb views bound, so the opponent's bulbs are never lit by
            // this screen.
            if (_game.MyLane.Equals("left"))
            {
                txtLane1.Text = "You";
                txtLane2.Text = _game.Opponent;
                // Dial-ins are shown with two decimals, for example 8.5 as 8.50.
                txtDial1.Text = _game.MyDialin.ToString("F2");
                txtDial2.Text = _game.OppDialin.ToString("F2");

                pres1 = FindViewById<ImageView>(Resource.Id.pres1_l1);
                pres2 = FindViewById<ImageView>(Resource.Id.pres2_l1);
                s1 = FindViewById<ImageView>(Resource.Id.s1_l1);
                s2 = FindViewById<ImageView>(Resource.Id.s2_l1);
                y1 = FindViewById<ImageView>(Resource.Id.y1_l1);
                y2 = FindViewById<ImageView>(Resource.Id.y2_l1);
                y3 = FindViewById<ImageView>(Resource.Id.y3_l1);
                g = FindViewById<ImageView>(Resource.Id.g1);
                r = FindViewById<ImageView>(Resource.Id.r1);
            }
            else
            {
                txtLane1.Text = _game.Opponent;
                txtLane2.Text = "You";
                txtDial1.Text = _game.OppDialin.ToString("F2");
                txtDial2.Text = _game.MyDialin.ToString("F2");

                pres1 = FindViewById<ImageView>(Resource.Id.pres1_l2);
                pres2 = FindViewById<ImageView>(Resource.Id.pres2_l2);
                s1 = FindViewById<ImageView>(Resource.Id.s1_l2);
                s2 = FindViewById<ImageView>(Resource.Id.s2_l2);
                y1 = FindViewById<ImageView>(Resource.Id.y1_l2);
                y2 = FindViewById<ImageView>(Resource.Id.y2_l2);
                y3 = FindViewById<ImageView>(Resource.Id.y3_l2);
                g = FindViewById<ImageView>(Resource.Id.g2);
                r = FindViewById<ImageView>(Resource.Id.r2);
            }

            if (btnGo != null) { btnGo.Click += btnGo_Click; }
            if (btnRerun != null) { btnRerun.Click += btnRerun_Click; }
        }

        void btnGo_Click(object sender, EventArgs e)
        {
            // This class never changes CurrentRound itself, so the round test below advances only
            // through what PostRound does to _game.
            if (_running)
            {
                Launch();
            }
            else if (_game.CurrentRound > _game.Rounds)
            {
                Finish();
            }
            else
            {
                txtRound.Text = "Round " + _game.CurrentRound.ToString() + " of " + _game.Rounds.ToString();
                StartTree(false);
            }
        }

        void btnRerun_Click(object sender, EventArgs e)
        {
            // Rerun starts the same round again with the rerun flag set, and StartTree hides the
            // button again.
            StartTree(true);
        }

        /// <summary>
        /// Lights pre-stage and stage, clears the last round's lights and runs the tree on a thread;
        /// the green is due 1.5 s after the start on a Sportsman tree, 0.4 s on a Pro tree.
        /// </summary>
        private void StartTree(bool rerun)
        {
            _rerun = rerun;
            // Kept hidden until Launch learns from PostRound whether a rerun is allowed.
            btnRerun.Visibility = ViewStates.Gone;
            lblReaction.Text = "";

            // Resets every bulb of the lane: the pre-stage and stage bulbs go on, and the ambers,
            // green and red go back to their unlit images, which clears the last launch.
            pres1.SetImageResource(Resource.Drawable.yellowminibulbon);
            pres2.SetImageResource(Resource.Drawable.yellowminibulbon);
            s1.SetImageResource(Resource.Drawable.yellowminibulbon);
            s2.SetImageResource(Resource.Drawable.yellowminibulbon);
            y1.SetImageResource(Resource.Drawable.yellowbulb);
            y2.SetImageResource(Resource.Drawable.yellowbulb);
            y3.SetImageResource(Resource.Drawable.yellowbulb);
            g.SetImageResource(Resource.Drawable.greenbulb);
            r.SetImageResource(Resource.Drawable.redbulb);

            // Matches the thread's own timing: 3 × 500 ms gives 1500 ms on a sportsman_500 tree,
            // and any other type waits once for 400 ms.
            _greenTime = DateTime.Now.AddMilliseconds(_game.Type.Equals("sportsman_500") ? 1500 : 400);
            _running = true;
            // A new thread runs each round. _tree is assigned before Start, so Light inside the
            // new thread already finds itself as the current tree.
            _tree = new Thread(new ThreadStart(TreeThread));
            _tree.Start();
        }

        private void TreeThread()
        {
            // On sportsman_500 the ambers light top to bottom 0.5 s apart, with green 0.5 s after
            // the last. Any other type lights all three ambers together and green 0.4 s later.
            if (_game.Type.Equals("sportsman_500"))
            {
                Light(y1, Resource.Drawable.yellowbulbon);
                Thread.Sleep(500);
                Light(y2, Resource.Drawable.yellowbulbon);
                Thread.Sleep(500);
                Light(y3, Resource.Drawable.yellowbulbon);
                Thread.Sleep(500);
            }
            else
            {
                Light(y1, Resource.Drawable.yellowbulbon);
                Light(y2, Resource.Drawable.yellowbulbon);
                Light(y3, Resource.Drawable.yellowbulbon);
                Thread.Sleep(400);
            }
            // Green lights only if no launch has come first, because Light checks that this thread
            // is still the current one.
            Light(g, Resource.Drawable.greenbulbon);
        }

        /// <summary>Only the tree of the round being run lights its bulbs; a launch stops it.</summary>
        private void Light(ImageView bulb, int image)
        {
            // The check runs on the tree thread, and only the image change is posted to the UI
            // thread. After Launch clears _tree, or StartTree replaces it, an older thread's
            // remaining lights are dropped.
            if (_tree == Thread.CurrentThread)
            {
                RunOnUiThread(() =>
                {
                    bulb.SetImageResource(image);
                });
            }
        }

        /// <summary>
        /// The launch: a reaction below zero is a red light. The answer to the post is the reruns left.
        /// </summary>
        private void Launch()
        {
            // The time is measured from when green was due, not from when the green image
            // appeared, plus rollout. Launching 0.05 s before green with a rollout of 0.02 gives
            // -0.03, which is a red light. Launching 0.1 s after green with no rollout gives
            // 0.100.
            double reaction = (DateTime.Now - _greenTime).TotalSeconds + _game.MyRollout;
            // Clearing _tree stops the tree thread from lighting anything more, so an early launch
            // leaves the tree's green unlit.
            _tree = null;
            _running = false;

            if (reaction < 0)
            {
                r.SetImageResource(Resource.Drawable.redbulbon);
            }
            else
            {
                // The green is set here directly, so a good launch shows it even when the thread's
                // own green was dropped.
                g.SetImageResource(Resource.Drawable.greenbulbon);
            }
            lblReaction.Text = reaction.ToString("F3");

            // The result is the number of reruns left. A positive count or -1 shows Rerun, while 0
            // or any other negative leaves it hidden.
            int reruns = _game.PostRound(reaction, _user.UserRef, _rerun);

            if (reruns > 0 || reruns == -1)
            {
                btnRerun.Visibility = ViewStates.Visible;
            }
        }
    }
}
