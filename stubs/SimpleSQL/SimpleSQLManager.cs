// Replacement for the SimpleSQL Unity asset (namespace SimpleSQL) over Microsoft.Data.Sqlite: a SimpleSQLManager
// component that opens a working SQLite file (overrideBasePath / workingName, as the game sets them), creates tables
// from classes (PrimaryKey, NotNull, Default), maps query rows onto objects, and binds the values that
// queries pass for their '?' marks as parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SimpleSQL
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>The value the database gives the column when a row leaves it out.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DefaultAttribute : Attribute
    {
        public DefaultAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class SimpleDataColumn
    {
        public SimpleDataColumn(string name)
        {
            this.name = name;
        }

        public string name;
    }

    public class SimpleDataRow
    {
        private readonly object[] m_Fields;

        internal SimpleDataRow(object[] fields)
        {
            m_Fields = fields;
        }

        /// <summary>The field's value as SQLite gives it (long, double, string, byte[]), DBNull.Value for NULL.</summary>
        public object this[int index] => m_Fields[index];
    }

    /// <summary>The rows and columns of a query whose result has no class of its own.</summary>
    public class SimpleDataTable
    {
        public List<SimpleDataColumn> columns = new List<SimpleDataColumn>();
        public List<SimpleDataRow> rows = new List<SimpleDataRow>();
    }

    public class SimpleSQLManager : MonoBehaviour
    {
        // SQLITE_DBCONFIG_DQS_DML / _DDL: the game's SQL writes string values in double quotes, which SQLite reads as
        // text when no column has that name; the served SQLite turns this off by default, so it is turned back on.
        private const int DbConfigDqsDml = 1013;
        private const int DbConfigDqsDdl = 1014;

        /// <summary>The folder of the working database file; Application.persistentDataPath when empty.</summary>
        public string overrideBasePath;

        /// <summary>When set, the working file is named workingName.</summary>
        public bool changeWorkingName;

        public string workingName;

        private readonly object m_Lock = new object();
        private SqliteConnection m_Connection;
        private string m_OpenPath;

        /// <summary>The working database file that the settings name now.</summary>
        public string WorkingPath
        {
            get
            {
                string folder = string.IsNullOrEmpty(overrideBasePath) ? Application.persistentDataPath : overrideBasePath;
                string file = changeWorkingName && !string.IsNullOrEmpty(workingName) ? workingName : name + ".bytes";
                return Path.Combine(folder, file);
            }
        }

        /// <summary>Creates the table of class T (named after it) if absent, and adds the columns it lacks.</summary>
        public int CreateTable<T>()
        {
            Type type = typeof(T);
            var columns = Columns(type);
            lock (m_Lock)
            {
                var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (var info = Command($"PRAGMA table_info(\"{type.Name}\")", null))
                using (var reader = info.ExecuteReader())
                    while (reader.Read()) existing.Add(reader.GetString(1));

                if (existing.Count == 0)
                {
                    string definition = string.Join(", ", columns.Select(c => ColumnDefinition(c, true)));
                    using (var create = Command($"CREATE TABLE IF NOT EXISTS \"{type.Name}\" ({definition})", null))
                        create.ExecuteNonQuery();
                    return 0;
                }
                int added = 0;
                foreach (var column in columns.Where(c => !existing.Contains(c.Name)))
                {
                    using (var alter = Command($"ALTER TABLE \"{type.Name}\" ADD COLUMN {ColumnDefinition(column, false)}", null))
                        alter.ExecuteNonQuery();
                    added++;
                }
                return added;
            }
        }

        /// <summary>Runs the statement and maps each row onto a new T, column to property by name.</summary>
        public List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            var result = new List<T>();
            var columns = Columns(typeof(T)).ToDictionary(c => c.Name, StringComparer.OrdinalIgnoreCase);
            lock (m_Lock)
            {
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (columns.TryGetValue(reader.GetName(i), out var property))
                                property.SetValue(row, FromDb(reader.GetValue(i), property.PropertyType));
                        }
                        result.Add(row);
                    }
                }
            }
            return result;
        }

        /// <summary>The first row of the query as a T, and whether there was one (default(T) when none).</summary>
        public T QueryFirstRecord<T>(out bool recordExists, string sql, params object[] args) where T : new()
        {
            var rows = Query<T>(sql, args);
            recordExists = rows.Count > 0;
            return recordExists ? rows[0] : default(T);
        }

        /// <summary>Runs the statement and returns its columns and rows as they come.</summary>
        public SimpleDataTable QueryGeneric(string sql, params object[] args)
        {
            var table = new SimpleDataTable();
            lock (m_Lock)
            {
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++) table.columns.Add(new SimpleDataColumn(reader.GetName(i)));
                    while (reader.Read())
                    {
                        var fields = new object[reader.FieldCount];
                        reader.GetValues(fields);
                        table.rows.Add(new SimpleDataRow(fields));
                    }
                }
            }
            return table;
        }

        /// <summary>Inserts the object as a row of its class's table; returns the number of rows inserted.</summary>
        public int Insert(object obj)
        {
            if (obj == null) return 0;
            Type type = obj.GetType();
            var columns = Columns(type);
            string names = string.Join(", ", columns.Select(c => "\"" + c.Name + "\""));
            string marks = string.Join(", ", columns.Select(c => "?"));
            lock (m_Lock)
            {
                using (var command = Command($"INSERT INTO \"{type.Name}\" ({names}) VALUES ({marks})", columns.Select(c => c.GetValue(obj)).ToArray()))
                    return command.ExecuteNonQuery();
            }
        }

        private void OnDestroy()
        {
            Close();
        }

        private void OnApplicationQuit()
        {
            Close();
        }

        private void Close()
        {
            lock (m_Lock)
            {
                m_Connection?.Dispose();
                m_Connection = null;
                m_OpenPath = null;
            }
        }

        private SqliteConnection Connection()
        {
            string path = WorkingPath;
            if (m_Connection != null && m_OpenPath == path) return m_Connection;
            m_Connection?.Dispose();
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            m_Connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            m_Connection.Open();
            SQLitePCL.raw.sqlite3_db_config(m_Connection.Handle, DbConfigDqsDml, 1, out int _);
            SQLitePCL.raw.sqlite3_db_config(m_Connection.Handle, DbConfigDqsDdl, 1, out int _);
            m_OpenPath = path;
            return m_Connection;
        }

        /// <summary>A command for the SQL with each bare '?' (outside quotes) numbered ?1, ?2, ... and bound to args.</summary>
        private SqliteCommand Command(string sql, object[] args)
        {
            var command = Connection().CreateCommand();
            var text = new StringBuilder(sql.Length + 8);
            int next = 0;
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '`')
                {
                    quote = c;
                }
                else if (c == '[')
                {
                    quote = ']';
                }
                else if (c == '?' && (i + 1 >= sql.Length || !char.IsDigit(sql[i + 1])))
                {
                    text.Append('?').Append(++next);
                    continue;
                }
                text.Append(c);
            }
            command.CommandText = text.ToString();
            if (args != null)
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("?" + (i + 1), ToDb(args[i]));
            return command;
        }

        private static List<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .ToList();
        }

        private static string ColumnDefinition(PropertyInfo column, bool withKey)
        {
            var text = new StringBuilder("\"" + column.Name + "\" " + SqlType(column.PropertyType));
            bool primaryKey = withKey && column.IsDefined(typeof(PrimaryKeyAttribute));
            if (primaryKey) text.Append(" PRIMARY KEY");
            var def = column.GetCustomAttribute<DefaultAttribute>();
            // A column added to an existing table may only be NOT NULL when it has a default.
            if (column.IsDefined(typeof(NotNullAttribute)) && (withKey || def != null)) text.Append(" NOT NULL");
            if (def != null) text.Append(" DEFAULT ").Append(Literal(def.Value));
            return text.ToString();
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(Guid)) return "varchar";
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) return "float";
            if (type == typeof(byte[])) return "blob";
            if (type == typeof(DateTime)) return "datetime";
            return "integer";
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case bool b: return b ? "1" : "0";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case Enum e: return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return "'" + value.ToString().Replace("'", "''") + "'";
            }
        }

        private static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Enum e: return Convert.ToInt64(e);
                case bool b: return b ? 1 : 0;
                case Guid g: return g.ToString();
                default: return value;
            }
        }

        private static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull) return DefaultOf(type);
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (target.IsEnum) return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (target == typeof(bool)) return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (target == typeof(Guid)) return Guid.Parse(value.ToString());
            if (target == typeof(DateTime)) return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}
