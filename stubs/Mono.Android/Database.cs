// Stand-in of Mono.Android's Android.Database types, handing on to Microsoft.Data.Sqlite: one database file
// per name in the phone's data folder, the version kept in PRAGMA user_version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToNext();
        int GetInt(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Database.Sqlite
{
    public class SQLiteException : Exception
    {
        public SQLiteException(string message) : base(message) { }
    }

    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        private readonly string _path;
        private readonly int _version;
        private SQLiteDatabase _db;

        /// <summary>
        /// The factory argument is ignored here, while Android's SQLiteOpenHelper hands it to the
        /// database to make its cursors.
        /// </summary>
        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            _path = Path.Combine(context.Phone.DataDir, name + ".db");
            _version = version;
        }

        public SQLiteDatabase WritableDatabase => Open();

        public SQLiteDatabase ReadableDatabase => Open();

        public abstract void OnCreate(SQLiteDatabase db);

        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

        public virtual void Close() => _db?.Close();

        /// <summary>Opens the database (again after Close); creates or upgrades it by its stored version.</summary>
        private SQLiteDatabase Open()
        {
            if (_db != null && _db.IsOpen)
                return _db;
            _db = new SQLiteDatabase(_path);
            ICursor version = _db.RawQuery("PRAGMA user_version", null);
            version.MoveToNext();
            int stored = version.GetInt(0);
            // Unlike Android, onCreate and onUpgrade do not run inside a transaction. A stored
            // version above the requested one also differs: Android calls onDowngrade, which by
            // default throws a SQLiteException, but here user_version is simply lowered without
            // complaint.
            if (stored == 0)
                OnCreate(_db);
            else if (stored < _version)
                OnUpgrade(_db, stored, _version);
            if (stored != _version)
                _db.ExecSQL("PRAGMA user_version = " + _version);
            return _db;
        }
    }

    public class SQLiteDatabase : Java.Lang.Object
    {
        private readonly SqliteConnection _connection;

        public interface ICursorFactory { }

        internal SQLiteDatabase(string path)
        {
            _connection = new SqliteConnection("Data Source=" + path);
            _connection.Open();
        }

        public bool IsOpen => _connection.State == System.Data.ConnectionState.Open;

        public void ExecSQL(string sql) => Run(sql, null);

        /// <summary>
        /// Every argument is bound as text from its ToString, whereas Android binds numbers, blobs
        /// and nulls by their own types.
        /// </summary>
        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs) => Run(sql, bindArgs?.Select(a => a?.ToString()).ToArray());

        public ICursor RawQuery(string sql, string[] selectionArgs) => new Cursor(Run(sql, selectionArgs));

        public void Close() => _connection.Close();

        /// <summary>One statement; the arguments are bound by position to its '?' marks, as Android binds them.</summary>
        private List<string[]> Run(string sql, string[] args)
        {
            var db = _connection.Handle;
            Check(raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt), db);
            using (stmt)
            {
                for (int i = 0; args != null && i < args.Length; i++)
                    Check(args[i] == null ? raw.sqlite3_bind_null(stmt, i + 1) : raw.sqlite3_bind_text(stmt, i + 1, args[i]), db);
                var rows = new List<string[]>();
                int rc;
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    var row = new string[raw.sqlite3_column_count(stmt)];
                    for (int c = 0; c < row.Length; c++)
                        row[c] = raw.sqlite3_column_type(stmt, c) == raw.SQLITE_NULL ? null : raw.sqlite3_column_text(stmt, c).utf8_to_string();
                    rows.Add(row);
                }
                Check(rc, db);
                return rows;
            }
        }

        private static void Check(int rc, sqlite3 db)
        {
            if (rc != raw.SQLITE_OK && rc != raw.SQLITE_DONE)
                throw new SQLiteException(raw.sqlite3_errmsg(db).utf8_to_string());
        }
    }

    internal sealed class Cursor : Java.Lang.Object, ICursor
    {
        private readonly List<string[]> _rows;
        private int _position = -1;

        public Cursor(List<string[]> rows) { _rows = rows; }

        public bool MoveToNext() => ++_position < _rows.Count;

        public int GetInt(int columnIndex) => Convert.ToInt32(_rows[_position][columnIndex]);

        public string GetString(int columnIndex) => _rows[_position][columnIndex];

        /// <summary>
        /// Closing does nothing here, so the rows stay readable afterwards, unlike Android, where a
        /// closed cursor can no longer be read.
        /// </summary>
        public void Close() { }
    }
}
