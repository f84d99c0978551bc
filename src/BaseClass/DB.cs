/*
 * ODBC access where every public call builds and disposes its own connection and reports success
 * as a bool. The row, existence and single-field overloads all run through the DataTable Query and
 * only add checks on its result. ExecuteSQL runs statements that change data, with an optional
 * transaction. Exception is reset at the start of each call, so read it right after the call that
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;

namespace BaseClass.Data
{
    /// <summary>
    /// 資料庫存取 (ODBC)，每次呼叫開啟並關閉連線；'?' 依 DBParam 的順序繫結。
    /// 失敗的呼叫傳回 false，錯誤存於 Exception。
    /// </summary>
    public class DB
    {
        private readonly string _sConnString;

        /// <summary>
        /// 最後一次呼叫的錯誤，沒有錯誤時為 null
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Instances come only from CreateDB; only the connection string is kept, so one instance
        /// can serve many calls one after another.
        /// </summary>
        private DB(string sConnString)
        {
            _sConnString = sConnString;
        }

        public static DB CreateDB(string sConnString)
        {
            return new DB(sConnString);
        }

        public bool Query(ref DataTable dt, string sql)
        {
            return Query(ref dt, sql, new DBParam[0]);
        }

        /// <summary>
        /// 查詢填入 dt，敘述執行成功即為 true (零筆亦同)
        /// </summary>
        public bool Query(ref DataTable dt, string sql, DBParam[] dbParams)
        {
            // Cleared first, so a success after a failure leaves no stale error behind.
            Exception = null;
            try
            {
                using (OdbcConnection conn = new OdbcConnection(_sConnString))
                using (OdbcDataAdapter da = new OdbcDataAdapter(CreateCommand(conn, sql, dbParams)))
                {
                    // Fill opens and closes the connection itself and appends to the rows dt
                    // already holds; a null dt throws and ends up in the catch.
                    da.Fill(dt);
                }
                return true;
            }
            catch (Exception ex)
            {
                Exception = ex;
                return false;
            }
        }

        /// <summary>
        /// 查詢第一筆資料，有資料時為 true
        /// </summary>
        public bool Query(ref DataRow dr, string sql, DBParam[] dbParams)
        {
            DataTable dt = new DataTable();
            // A failed query and a query with zero rows both return false, with dr left unchanged;
            // only Exception tells them apart.
            if (!Query(ref dt, sql, dbParams) || dt.Rows.Count == 0)
                return false;
            dr = dt.Rows[0];
            return true;
        }

        /// <summary>
        /// 查詢是否有資料
        /// </summary>
        public bool Query(string sql, DBParam[] dbParams)
        {
            DataRow dr = null;
            return Query(ref dr, sql, dbParams);
        }

        /// <summary>
        /// 第一筆資料的第一個欄位，沒有資料時為 sDefault
        /// </summary>
        public string QueryFld(string sql, DBParam[] dbParams, string sDefault)
        {
            DataRow dr = null;
            // dr[0].ToString() turns a database NULL (DBNull) into an empty string, so sDefault is
            // returned only when there is no row or the query fails.
            return Query(ref dr, sql, dbParams) ? dr[0].ToString() : sDefault;
        }

        /// <summary>
        /// 執行異動敘述，bTransaction 為 true 時在交易中執行
        /// </summary>
        public bool ExecuteSQL(string sql, DBParam[] dbParams, bool bTransaction)
        {
            Exception = null;
            try
            {
                using (OdbcConnection conn = new OdbcConnection(_sConnString))
                {
                    // Parameters are bound before Open, and when a transaction is asked for it has
                    // to be attached to the command before ExecuteNonQuery.
                    OdbcCommand cmd = CreateCommand(conn, sql, dbParams);
                    conn.Open();
                    if (bTransaction)
                        cmd.Transaction = conn.BeginTransaction();
                    cmd.ExecuteNonQuery();
                    // If ExecuteNonQuery throws, Commit is never reached, and disposing the
                    // connection ends the transaction without a commit.
                    if (bTransaction)
                        cmd.Transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                Exception = ex;
                return false;
            }
        }

        private static OdbcCommand CreateCommand(OdbcConnection conn, string sql, DBParam[] dbParams)
        {
            OdbcCommand cmd = new OdbcCommand(sql, conn);
            // Only the order counts, so the first DBParam fills the first '?'; a null Value is
            // sent as DBNull.Value so every parameter still carries a value.
            foreach (DBParam p in dbParams)
                cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
            return cmd;
        }
    }

    /// <summary>
    /// Name and value for one '?' marker; neither can change after construction.
    /// </summary>
    public class DBParam
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public DBParam(string sName, object oValue)
        {
            Name = sName;
            Value = oValue;
        }
    }

    /// <summary>
    /// List form used to build parameters with collection initializers, then passed to DB through
    /// ToArray.
    /// </summary>
    public class DBParams : List<DBParam>
    {
    }
}
