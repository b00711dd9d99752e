/*
 * Wraps SQL Server access in static helpers that each open a fresh connection, build a command
 * from text or a stored procedure name plus optional parameters, run it and release the
 * connection. ExecuteNonQuery, ExecuteScalar and ExecuteDataset share Execute, which disposes the
 * connection and command before returning. ExecuteReader instead hands the open connection to the
 * reader it returns. Parameters built with MakeInParam are detached from each command after use,
 * so callers can pass the same array again. The connection string is taken from ConfigProvider the
 * first time it is found empty, and the stored value is used from then on.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BaseDB
{
    /// <summary>
    /// SQL Server 数据库访问操作
    /// </summary>
    public class Database : AbstractDatabase
    {
        /// <summary>
        /// 连接字符串为空时取 Base.config 中的设置
        /// </summary>
        private static SqlConnection OpenConnection()
        {
            // Config is read only while the shared string is empty; after the first assignment
            // every later call reuses it.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                ConnectionString = ConfigProvider.Instance().Dbconnectstring;
            }
            SqlConnection conn = new SqlConnection(ConnectionString);
            // The connection is returned already open; the caller owns it and must close or
            // dispose it.
            conn.Open();
            return conn;
        }

        private static SqlCommand MakeCommand(SqlConnection conn, CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(cmdText, conn);
            cmd.CommandType = cmdType;
            if (commandParameters != null)
            {
                // AddRange attaches the caller's own parameter objects, and ADO.NET lets a
                // SqlParameter belong to only one parameter collection at a time, hence the
                // clearing after execution.
                cmd.Parameters.AddRange(commandParameters);
            }
            return cmd;
        }

        /// <summary>
        /// 生成输入参数；null 作为数据库的 NULL
        /// </summary>
        public static SqlParameter MakeInParam(string paramName, SqlDbType dbType, int size, object value)
        {
            SqlParameter param = new SqlParameter(paramName, dbType);
            // Size is set only for positive values; zero or a negative value leaves the size to
            // the provider.
            if (size > 0)
            {
                param.Size = size;
            }
            // A C# null Value would not be sent as SQL NULL, so it is replaced by DBNull.Value.
            param.Value = value ?? DBNull.Value;
            return param;
        }

        /// <summary>
        /// 在新连接上执行命令；执行后清除参数，使同一组参数可以再用于下一条命令
        /// </summary>
        private static T Execute<T>(CommandType cmdType, string cmdText, SqlParameter[] commandParameters, Func<SqlCommand, T> run)
        {
            using (SqlConnection conn = OpenConnection())
            using (SqlCommand cmd = MakeCommand(conn, cmdType, cmdText, commandParameters))
            {
                try
                {
                    return run(cmd);
                }
                finally
                {
                    // This runs in finally so the parameters are released even when the command
                    // throws.
                    cmd.Parameters.Clear();
                }
            }
        }

        public static int ExecuteNonQuery(CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Execute(cmdType, cmdText, commandParameters, cmd => cmd.ExecuteNonQuery());
        }

        public static object ExecuteScalar(CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Execute(cmdType, cmdText, commandParameters, cmd => cmd.ExecuteScalar());
        }

        public static DataSet ExecuteDataset(CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Execute(cmdType, cmdText, commandParameters, cmd =>
            {
                DataSet ds = new DataSet();
                // Fill uses the connection that is already open and leaves it open; the using
                // blocks in Execute close it after the DataSet is built.
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            });
        }

        /// <summary>
        /// 关闭返回的读取器时同时关闭连接
        /// </summary>
        public static SqlDataReader ExecuteReader(CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = MakeCommand(conn, cmdType, cmdText, commandParameters);
                // CloseConnection ties the connection to the reader, so the connection stays open
                // until the caller disposes the reader.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // ExecuteReader has already sent the parameters, so clearing them here frees them
                // for reuse without touching the open reader.
                cmd.Parameters.Clear();
                return reader;
            }
            catch
            {
                // The connection is closed here only on failure; on success the reader owns it.
                conn.Close();
                throw;
            }
        }
    }
}
