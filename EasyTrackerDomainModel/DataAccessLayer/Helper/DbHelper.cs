/*
 * Each call opens its own connection, builds the command with positional parameters, and disposes
 * both before returning. The first Open runs Prepare under a lock; Prepare resolves the provider,
 * fixes up the data file path and runs the embedded schema when the file is new. Query, Scalar,
 * Execute and Insert differ only in how they run the command. Text, Int and Real read one column
 * of a row and turn NULL into null or 0, and Date parses the text that Text returns.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;

namespace EasyTrackerDomainModel.DataAccessLayer.Helper
{
    /// <summary>
    /// The one way to the database: the "EasyTracker" connection string and its provider from the
    /// configuration. Values go in as parameters @p0, @p1, ... in the order given.
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Used both as the parameter text for DateTime values and as the shape that SQL range
        /// checks compare against; its year-first, fixed-width form makes text order match time
        /// order.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly object sync = new object();
        private static DbProviderFactory factory;
        private static string connectionString;

        /// <summary>
        /// The reader is passed to map as the current row, so map must copy values out; that row is
        /// gone after the next Read.
        /// </summary>
        public static List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] args)
        {
            List<T> result = new List<T>();
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, sql, args))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(map(reader));
                }
            }
            return result;
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, sql, args))
            {
                object value = command.ExecuteScalar();
                // A NULL value and an empty result both come back as null.
                return value == DBNull.Value ? null : value;
            }
        }

        public static int Execute(string sql, params object[] args)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = Command(connection, sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Runs an INSERT and returns the new row's id.</summary>
        public static int Insert(string sql, params object[] args)
        {
            using (DbConnection connection = Open())
            {
                using (DbCommand command = Command(connection, sql, args))
                {
                    command.ExecuteNonQuery();
                }
                // last_insert_rowid() is kept per connection in SQLite, so it must run on the same
                // connection as the INSERT.
                using (DbCommand command = Command(connection, "SELECT last_insert_rowid()"))
                {
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
        }

        public static string Text(IDataRecord record, string name)
        {
            object value = record[name];
            return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int Int(IDataRecord record, string name)
        {
            object value = record[name];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static double Real(IDataRecord record, string name)
        {
            object value = record[name];
            return value == DBNull.Value ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static DateTime Date(IDataRecord record, string name)
        {
            // When the column is NULL, Text gives null and DateTime.Parse then throws.
            return DateTime.Parse(Text(record, name), CultureInfo.InvariantCulture);
        }

        private static DbCommand Command(DbConnection connection, string sql, params object[] args)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                // The parameter's position in args gives its name: args[0] is @p0, args[1] is @p1.
                parameter.ParameterName = "@p" + i;
                object value = args[i];
                if (value is DateTime)
                {
                    value = ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                }
                // A null value goes in as DBNull, which the provider sends as SQL NULL.
                parameter.Value = value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private static DbConnection Open()
        {
            // The lock makes concurrent first calls run Prepare only once; later calls find
            // factory set and skip it.
            lock (sync)
            {
                if (factory == null)
                {
                    Prepare();
                }
            }

            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            return connection;
        }

        /// <summary>Reads the settings and applies Schema.sql when the database file does not exist yet.</summary>
        private static void Prepare()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["EasyTracker"];
            DbProviderFactory providerFactory = DbProviderFactories.GetFactory(settings.ProviderName);

            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            // |DataDirectory| becomes the app's data folder plus a separator; for example, "Data
            // Source=|DataDirectory|x.db" points to x.db in that folder.
            builder.ConnectionString = settings.ConnectionString.Replace("|DataDirectory|", dataDirectory + Path.DirectorySeparatorChar);
            string file = Convert.ToString(builder["Data Source"]);
            // Existence is checked before anything opens the file, because opening a connection
            // can create the file and would hide that the schema is still needed.
            bool exists = File.Exists(file);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));

            if (!exists)
            {
                using (Stream stream = typeof(DbHelper).Assembly.GetManifestResourceStream("EasyTrackerDomainModel.Schema.sql"))
                using (StreamReader reader = new StreamReader(stream))
                using (DbConnection connection = providerFactory.CreateConnection())
                {
                    connection.ConnectionString = builder.ConnectionString;
                    connection.Open();
                    // The whole schema script is sent as one command text and runs once on the new
                    // file.
                    Command(connection, reader.ReadToEnd()).ExecuteNonQuery();
                }
            }

            // factory is assigned last, so if anything above throws it stays null and the next
            // Open runs Prepare again.
            connectionString = builder.ConnectionString;
            factory = providerFactory;
        }
    }
}
