/*
 * Launcher entry point with no layout of its own. It sends the user to MainActivity when User
 * reports them logged in, and to LogInActivity otherwise. Because of NoHistory, Back from either
 * screen does not return here.
 */
using System.Runtime;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text.Method;
using Android.Util;
using Android.Widget;

namespace ObteBex
{
    [Activity(Label = "Challenge", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, Icon = "@drawable/dtdbl", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Splash : Activity
    {
      protected override void OnCreate(Bundle bundle)
      {
        base.OnCreate(bundle);
        User user = new User(this);
        if (user.IsLoggedIn)
        {
          base.StartActivity(typeof(MainActivity));
          OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);  
        }
        else
        {
          base.StartActivity(typeof(LogInActivity));
          OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);  
        }
      }
    }
  }
