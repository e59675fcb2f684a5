/*
 * Keeps the app's local SQLite database and a small key/value preference store on top of it. On
 * first open, OnCreate creates five tables and seeds the preferences table with defaults. A
 * version change drops every table and rebuilds through the same OnCreate, so the defaults come
 * back too. The constructor asks for a writable database at once, so creation or upgrade runs when
 * the repository is built rather than at the first query. GetPreference falls back to the caller's
 * default, and SetPreference replaces whatever rows a key already had.
 */
using System;
using System.Linq;
using System.Text;

using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Runtime;

namespace ObteBex
{
  public class LocalRepository : SQLiteOpenHelper
  {
    // Database Name
    private const int DATABASE_VERSION = 1;
    /// <summary>
    /// Changing DATABASE_VERSION makes SQLiteOpenHelper call OnUpgrade on the next open, which
    /// erases all stored data.
    /// </summary>
    private const string DATABASE_NAME = "soldador_dt_db";
    /// <summary>
    /// Public so callers can name tables without repeating the literals; the CREATE strings below
    /// still spell these names out by hand.
    /// </summary>
    public const string TRACK_TABLE = "soldador_racetracks";
    public const string LEAGUE_TABLE = "soldador_leagues";
    public const string DIVISION_TABLE = "soldador_divisions";
    public const string PREFERENCES_TABLE = "soldador_pref";
    public const string USERS_TABLE = "soldador_users";

    private Context _context;

    //--------------------------
    // create sql statements
    //--------------------------
    private const string LEAGUE_TABLE_CREATE = "CREATE  TABLE \"main\".\"soldador_leagues\" (\"title\" CHAR(100) NOT NULL , \"abbr\" CHAR(7) NOT NULL , \"date_added\" DATETIME NOT NULL , \"league_ref\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL )";
    private const string DIVISION_TABLE_CREATE = "CREATE  TABLE \"main\".\"soldador_divisions\" (\"title\" CHAR(75) NOT NULL , \"league_ref\" INTEGER NOT NULL , \"division_ref\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL )";
    private const string TRACK_TABLE_CREATE = "CREATE  TABLE \"main\".\"soldador_racetracks\" (\"league_ref\" INTEGER NOT NULL , \"visible\" BOOL NOT NULL , \"division_ref\" INTEGER NOT NULL , \"title\" CHAR(75) NOT NULL , \"addr\" CHAR(50) NOT NULL , \"city\" CHAR(45) NOT NULL , \"state\" CHAR(3) NOT NULL , \"zip\" CHAR(10) NOT NULL , \"country\" CHAR(100) NOT NULL , \"phone\" CHAR(15) NOT NULL , \"geo_lat\" DOUBLE NOT NULL , \"geo_lon\" DOUBLE NOT NULL , \"elev\" INTEGER NOT NULL , \"bearing\" INTEGER, \"hits\" INTEGER, \"url\" CHAR(60) NOT NULL , \"weather_url\" CHAR(35), \"track_length\" CHAR(35) NOT NULL , \"last_update\" DATETIME, \"track_ref\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL )";
    private const string PREFERENCES_TABLE_CREATE = "CREATE  TABLE \"main\".\"soldador_pref\" (\"key_val\" CHAR(50) NOT NULL , \"val_val\" CHAR(255) NOT NULL , \"pref_ref\" INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL )";
    /// <summary>
    /// Unlike the other tables, user_ref has no AUTOINCREMENT, so whoever inserts a user must
    /// supply its id.
    /// </summary>
    private const string USERS_TABLE_CREATE = @"CREATE  TABLE  ""main"".""soldador_users"" (""user_ref"" INTEGER PRIMARY KEY  NOT NULL  UNIQUE , ""is_logged_in"" BOOL NOT NULL , ""last_used"" DATETIME NOT NULL )";

    public LocalRepository(Context context)
      : base(context, DATABASE_NAME, null, DATABASE_VERSION)
    {
      this._context = context;
      // Opening the writable database here forces OnCreate or OnUpgrade to run now; the returned
      // handle itself is not kept.
      SQLiteDatabase db = this.WritableDatabase;

    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    public override void OnCreate(SQLiteDatabase db)    
    {

      db.ExecSQL(LEAGUE_TABLE_CREATE);
      db.ExecSQL(DIVISION_TABLE_CREATE);
      db.ExecSQL(TRACK_TABLE_CREATE);
      db.ExecSQL(PREFERENCES_TABLE_CREATE);
      db.ExecSQL(USERS_TABLE_CREATE);


      // These seeded values match the fallbacks RandomGame passes to GetPreference, so a fresh
      // install behaves the same whether or not a row is read.
      db.ExecSQL("INSERT INTO soldador_pref (key_val, val_val) VALUES ('app_counter', '1')");
      db.ExecSQL("INSERT INTO soldador_pref (key_val, val_val) VALUES ('default_dialin', '11.00')");
      db.ExecSQL("INSERT INTO soldador_pref (key_val, val_val) VALUES ('default_rollout', '0.290')");
      db.ExecSQL("INSERT INTO soldador_pref (key_val, val_val) VALUES ('default_rounds', '5')");
      db.ExecSQL("INSERT INTO soldador_pref (key_val, val_val) VALUES ('push_registration', 'expired')");
      db.ExecSQL("INSERT INTO soldador_pref (key_val, val_val) VALUES ('default_tree', 'Sportsman (0.500)')");  
   
    }

    public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
    {
      //For now, we just drop the existing table, giving the effect that upgrading the app deletes all your existing data.
      db.ExecSQL("DROP TABLE IF EXISTS " + TRACK_TABLE);
      db.ExecSQL("DROP TABLE IF EXISTS " + LEAGUE_TABLE);
      db.ExecSQL("DROP TABLE IF EXISTS " + DIVISION_TABLE);
      db.ExecSQL("DROP TABLE IF EXISTS " + PREFERENCES_TABLE);
      db.ExecSQL("DROP TABLE IF EXISTS " + USERS_TABLE);

      // Rebuilding through OnCreate also re-inserts the default preferences.
      OnCreate(db);
    }

    public string GetPreference(string key, string def) 
    {
      SQLiteDatabase db = this.WritableDatabase;
      ICursor cursor = null;
      string result = def;

      try
      {
        cursor = db.RawQuery("SELECT val_val FROM " + PREFERENCES_TABLE + " WHERE key_val = ?", new string[] { key });

        // If a key has several rows, the last one read wins; with no rows, result stays as def.
        while (cursor.MoveToNext())
        {
          result = cursor.GetString(0); 
          
          
        }
      }
      catch (Exception)
      {
        //empty
      }
      // Runs after the catch, so the cursor is closed even when the query or a read throws, and
      // def or the value read so far is returned.
      if (cursor != null)
        cursor.Close();
      return result;
    }

    public void SetPreference(string key, string val)
    {
      SQLiteDatabase db = this.WritableDatabase;
      // Deleting first keeps the key to a single row, so GetPreference sees only the new value.
      db.ExecSQL("DELETE FROM " + PREFERENCES_TABLE + " WHERE key_val = ?", new Java.Lang.Object[] { key });

      StringBuilder sb = new StringBuilder();
      sb.Append("INSERT INTO " + PREFERENCES_TABLE + " (key_val, val_val) VALUES (?");
      sb.Append(", ");
      sb.Append("?");
      sb.Append(")");
      // The value is trimmed before storing, so " 11.00 " is saved as "11.00"; a null val throws
      // here after the old row is already deleted.
      db.ExecSQL(sb.ToString(), new Java.Lang.Object[] { key, val.Trim() });
      db.Close();
    }

  } // end class
}
