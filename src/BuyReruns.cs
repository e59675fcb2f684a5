/*
 * Sells packs of reruns through in-app billing and then hands the game on to the practice tree.
 * OnCreate rebuilds the ObteBexGame from the XML "game" extra, wires four buy buttons and a Next
 * button, and connects to billing. The purchase events are attached only once the connection
 * reports it is connected, and at that point a purchase the game still reports as unconsumed for
 * this user is consumed. A completed purchase is posted to the game and consumed, and then
 * PracticeTree takes this screen's place. A failed purchase only shows a toast and keeps the
 * screen open.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.InAppBilling;

namespace ObteBex
{
    [Activity(Label = "FenreNex Challenge", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BuyReruns : Activity
    {
        private static readonly string PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

        Button btn6Reruns;
        Button btn14Reruns;
        Button btn30Reruns;
        Button btn63Reruns;
        Button btnNext;

        /// <summary>
        /// Every buy button and both purchase handlers reach billing through this connection's
        /// BillingHandler.
        /// </summary>
        InAppBillingServiceConnection _serviceConnection;
        ObteBexGame _game;
        User _user;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.BuyReruns);

            Intent current = Intent;

            if (current.HasExtra("game"))
            {
                // The game travels as XML text, and StartPracticeTree passes that same string on
                // to the next screen.
                string xml = current.GetStringExtra("game");
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ObteBexGame));
                using (System.IO.TextReader read = new System.IO.StringReader(xml))
                {
                    this._game = (ObteBexGame)xmlSerializer.Deserialize(read);
                }
            }

            _user = new User(this);

            btn6Reruns = FindViewById<Button>(Resource.Id.btn6Reruns);
            btn14Reruns = FindViewById<Button>(Resource.Id.btn14Reruns);
            btn30Reruns = FindViewById<Button>(Resource.Id.btn30Reruns);
            btn63Reruns = FindViewById<Button>(Resource.Id.btn63Reruns);
            btnNext = FindViewById<Button>(Resource.Id.btnNext);

            if (btn6Reruns != null) { btn6Reruns.Click += btn6Reruns_Click; }
            if (btn14Reruns != null) { btn14Reruns.Click += btn14Reruns_Click; }
            if (btn30Reruns != null) { btn30Reruns.Click += btn30Reruns_Click; }
            if (btn63Reruns != null) { btn63Reruns.Click += btn63Reruns_Click; }
            if (btnNext != null) { btnNext.Click += btnNext_Click; }

            _serviceConnection = new InAppBillingServiceConnection(this, PublicKey);
            // OnConnected is subscribed before Connect is called, so the connected event cannot
            // fire before there is a handler.
            _serviceConnection.OnConnected += serviceConnection_OnConnected;
            _serviceConnection.Connect();
        }

        /// <summary>
        /// Once connected, a purchase the server holds as not yet consumed is consumed first.
        /// </summary>
        void serviceConnection_OnConnected()
        {
            _serviceConnection.BillingHandler.OnProductPurchased += BillingHandler_OnProductPurchased;
            _serviceConnection.BillingHandler.OnProductPurchasedError += BillingHandler_OnProductPurchasedError;

            // IsConsumed fills token by ref. When it returns false, that token gets the same two
            // calls as a fresh purchase: ConsumePurchase with billing, then Consume on the game.
            string token = "";
            if (!_game.IsConsumed(_user.UserRef, ref token))
            {
                _serviceConnection.BillingHandler.ConsumePurchase(token);
                _game.Consume(token, this);
            }
        }

        void btn6Reruns_Click(object sender, EventArgs e)
        {
            // Each button buys one product id. The outcome comes back through OnProductPurchased
            // or OnProductPurchasedError, not as a return value.
            _serviceConnection.BillingHandler.BuyProduct("reruns_6", ItemType.Product, "");
        }

        void btn14Reruns_Click(object sender, EventArgs e)
        {
            _serviceConnection.BillingHandler.BuyProduct("reruns_14", ItemType.Product, "");
        }

        void btn30Reruns_Click(object sender, EventArgs e)
        {
            _serviceConnection.BillingHandler.BuyProduct("reruns_30", ItemType.Product, "");
        }

        void btn63Reruns_Click(object sender, EventArgs e)
        {
            _serviceConnection.BillingHandler.BuyProduct("reruns_63", ItemType.Product, "");
        }

        void BillingHandler_OnProductPurchased(int response, Purchase purchase, string purchaseData, string purchaseSignature)
        {
            // The purchase is recorded through the game before it is consumed, using the product
            // and token carried in the Purchase object.
            _game.PostRerunPurchase(response, purchase, _user.UserRef);

            _serviceConnection.BillingHandler.ConsumePurchase(purchase.PurchaseToken);
            _game.Consume(purchase.PurchaseToken, this);

            // A completed purchase moves straight on to the tree, so the user does not come back
            // here to buy a second pack.
            StartPracticeTree();
        }

        void BillingHandler_OnProductPurchasedError(int responseCode, string sku)
        {
            // The user stays on this screen and can try another pack or press Next.
            Toast.MakeText(this.Application, "Purchase was not completed!", ToastLength.Long).Show();
        }

        void btnNext_Click(object sender, EventArgs e)
        {
            StartPracticeTree();
        }

        /// <summary>
        /// The tree takes this screen's place, so closing it goes back to the active games.
        /// </summary>
        private void StartPracticeTree()
        {
            Intent theIntent = new Intent(this, typeof(PracticeTree));
            // The tree receives the original XML from this screen's own intent, not the _game
            // object, so nothing changed in _game here travels with it.
            theIntent.PutExtra("game", Intent.GetStringExtra("game"));

            this.StartActivity(theIntent);

            this.OverridePendingTransition(Resource.Animation.anim20, Resource.Animation.anim22);

            Finish();
        }
    }
}
