/*
 * Stores timed work entries and named settings in a SQLite file through one connection,
 * `projectDb`, which the constructor opens and later methods reuse. A new project must call
 * `initDb` after construction, before any method that reads or writes the tables. `getWork` builds
 * its own connection string from the saved path. Most methods turn a `SQLiteException` into a
 * plain `Exception` that carries only the message.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;

namespace MyWorkTimer
{
    class projectHelper
    {
        /// <summary>
        /// The connection starts with an empty connection string; the constructor sets the real
        /// data source before `Open`.
        /// </summary>
        public SQLiteConnection projectDb = new SQLiteConnection("");
        /// <summary>
        /// Kept so `getWork` can build a separate connection string for its adapter.
        /// </summary>
        public string projectFileLoc;
        public projectHelper(string projectFile, Boolean newProject)
        {
            projectFileLoc = projectFile;
            // A new project creates the database file before opening it, while an existing project
            // is only opened.
            if (newProject == true)
            {
                try
                {
                    SQLiteConnection.CreateFile(projectFile);
                    projectDb.ConnectionString = "Data Source=" + projectFile + ";";
                    projectDb.Open();
                }
                catch (Exception ex)
                {
                    // This branch catches every exception type, so file-creation errors are also
                    // rewrapped as a plain `Exception`.
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                try
                {
                    projectDb.ConnectionString = "Data Source=" + projectFile + ";";
                    projectDb.Open();
                }
                catch (SQLiteException ex)
                {
                    // Only SQLite errors are rewrapped here; any other exception reaches the
                    // caller unchanged.
                    throw new Exception(ex.Message);
                }
            }

        }

        public void initDb()
        {
            try
            {
                SQLiteCommand sql_command = projectDb.CreateCommand();
                // The unique index on `time` makes a second insert with the same `startedAt` fail,
                // and `addWork` surfaces that as an `Exception`.
                sql_command.CommandText = "CREATE TABLE work ( id integer PRIMARY KEY AUTOINCREMENT NOT NULL, time integer NOT NULL, amount integer, notes text, worklogtext varchar(255) ); CREATE UNIQUE INDEX indexTime ON work (time);";
                sql_command.ExecuteNonQuery();
                // Setting names are unique, so each name has at most one value for `getSetting` to
                // return.
                sql_command.CommandText = "CREATE TABLE settings ( name varchar(255) UNIQUE, value varchar (255) ); CREATE INDEX 'index' ON settings (name);";
                sql_command.ExecuteNonQuery();
                sql_command.Dispose();
            }
            catch (SQLiteException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Runs any non-query text as given, with no catch, so SQLite errors reach callers without
        /// being rewrapped.
        /// </summary>
        public virtual void executeQuery(string dbQuery)
        {
            SQLiteCommand sql_command;
            sql_command = projectDb.CreateCommand();
            sql_command.CommandText = dbQuery;
            sql_command.ExecuteNonQuery();
            sql_command.Dispose();
        }

        public virtual void addWork(int startedAt, int workedFor, String miscNotes)
        {
            try
            {
                // The two integers are written straight into the SQL text, while the notes and the
                // log text go in as parameters.
                string sql = "INSERT INTO work ('time', 'amount', 'notes', 'worklogtext') VALUES (" + startedAt + ", " + workedFor + ", @Notes, @Worklog)";
                SQLiteParameter paramName = new SQLiteParameter("@Notes");
                paramName.Value = miscNotes;
                SQLiteCommand cmd = new SQLiteCommand(sql, projectDb);
                SQLiteParameter paramName2 = new SQLiteParameter("@Worklog");
                // The log text comes from `startedAt`, and `getValue` later finds rows by matching
                // this text.
                paramName2.Value = helpers.unixTimestampToSane(startedAt);
                cmd.Parameters.Add(paramName);
                cmd.Parameters.Add(paramName2);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (SQLiteException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public string getSetting(string settingName)
        {
            SQLiteCommand sql_command;
            sql_command = projectDb.CreateCommand();
            sql_command.CommandText = "SELECT value FROM settings WHERE name=@Name";
            sql_command.Parameters.Add(new SQLiteParameter("@Name", settingName));
            // When no row has this name, `ExecuteScalar` returns null and `ToString` throws a
            // `NullReferenceException`, which nothing here catches.
            string returnString = sql_command.ExecuteScalar().ToString();
            sql_command.Dispose();
            return returnString;
        }

        public DataSet getWork()
        {
            string sql = "SELECT * FROM work";
            string conString = "Data Source=" + projectFileLoc + ";";
            // The adapter opens and closes its own connection to the same file, rather than using
            // `projectDb`.
            SQLiteDataAdapter da = new SQLiteDataAdapter(sql, conString);
            DataSet ds = new DataSet();
            da.Fill(ds, "work");
            return ds;
        }

        public string getValue(string field, string WorkListID)
        {
			string returnVal;
			SQLiteCommand sql_command;

            try
            {
                sql_command = projectDb.CreateCommand();
                // The requested column name is placed into the query text, and only the first
                // matching row's value is returned.
                sql_command.CommandText = "SELECT " + field + " FROM work WHERE worklogtext=@WorkListID";
                sql_command.Parameters.Add(new SQLiteParameter("@WorkListID", WorkListID));
                returnVal = sql_command.ExecuteScalar().ToString();
                return returnVal;
            }
            catch (SQLiteException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public void deleteWork(int workId)
        {
            try
            {
                SQLiteCommand sql_command;
                sql_command = projectDb.CreateCommand();
                // An id that matches no row deletes nothing and raises no error.
                sql_command.CommandText = "DELETE FROM work WHERE id=" + workId;
                sql_command.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public int countSeconds()
        {
            try
            {
                SQLiteCommand sql_command;
                sql_command = projectDb.CreateCommand();
                sql_command.CommandText = "SELECT amount FROM work";
                // Every row's `amount` is read and summed in integer seconds.
                SQLiteDataReader sql_reader = sql_command.ExecuteReader();
                int totalSeconds = 0;
                while (sql_reader.Read())
                {
                    // For example, amounts of 90 and 30 give a total of 120. A NULL amount becomes
                    // an empty string, so `int.Parse` throws a `FormatException`, which the
                    // `SQLiteException` catch does not handle.
                    int result = int.Parse(sql_reader[0].ToString());
                    totalSeconds = totalSeconds + result;
                }
                // The reader is closed before returning so that later commands on the shared
                // connection are not blocked by an open reader.
                sql_reader.Close();
                sql_command.Dispose();
                return totalSeconds;
            }
            catch (SQLiteException ex)
            {
                throw new Exception(ex.Message);
            }
            
        }

        /// <summary>
        /// The finalizer runs on the garbage collector's thread at an unpredictable time, so a
        /// connection that the caller does not close stays open until then.
        /// </summary>
        ~projectHelper()
        {
            try
            {
                if (projectDb != null)
                {
                    projectDb.Close();
                }
            }
            catch (ObjectDisposedException)
            {
                // At exit the connection may have been finalized first; it is already released.
            }
        }
    }
}
