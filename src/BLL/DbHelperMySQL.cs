using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Reflection;
using MySqlConnector;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The one helper through which every BLL class reaches MariaDB: a query mapped onto a model,
    /// a non-query and a scalar. Every value goes in as a parameter.
    /// </summary>
    public static class DbHelperMySQL
    {
        /// <summary>
        /// The connection string; read from App.config (connectionStrings "ParkingDb") unless set.
        /// </summary>
        public static string ConnectionString = ConfigurationManager.ConnectionStrings["ParkingDb"] != null
            ? ConfigurationManager.ConnectionStrings["ParkingDb"].ConnectionString
            : "Server=127.0.0.1;Port=3306;Database=ticketbox;User ID=ticketbox;Password=ticketbox;";

        /// <summary>
        /// A parameter for the SQL text, named as it stands there (e.g. "@Serial").
        /// </summary>
        public static MySqlParameter P(string name, object value)
        {
            return new MySqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// "select * from" the table, with the caller's where-clause as given when there is one.
        /// </summary>
        public static string SelectWhere(string table, string strWhere)
        {
            return "select * from " + table + (string.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere);
        }

        /// <summary>
        /// Runs a query and returns its rows as a DataSet.
        /// </summary>
        public static DataSet Query(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                DataSet ds = new DataSet();
                new MySqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Runs a query and maps each row onto a new T, column by name onto its public properties.
        /// </summary>
        public static List<T> QueryList<T>(string sql, params MySqlParameter[] parameters) where T : new()
        {
            List<T> list = new List<T>();
            DataTable table = Query(sql, parameters).Tables[0];
            foreach (DataRow row in table.Rows)
            {
                T model = new T();
                foreach (DataColumn col in table.Columns)
                {
                    PropertyInfo prop = typeof(T).GetProperty(col.ColumnName);
                    if (prop == null || row[col] == DBNull.Value)
                        continue;
                    Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    prop.SetValue(model, Convert.ChangeType(row[col], type));
                }
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// The first mapped row of a query, or null when it has none.
        /// </summary>
        public static T QueryModel<T>(string sql, params MySqlParameter[] parameters) where T : class, new()
        {
            List<T> list = QueryList<T>(sql, parameters);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        public static int ExecuteSql(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query and returns its first value, or null when it returns no row or NULL.
        /// </summary>
        public static object GetSingle(string sql, params MySqlParameter[] parameters)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                object value = cmd.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }
    }
}
