using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace VelneVel.Models
{
    public class ConnectionManager
    {
        SqlConnection con = null;

        /// <summary>
        /// constructor creates the connection; it is opened for each command and closed after it
        /// </summary>
        public ConnectionManager()
        {
            // This throws if the "VelneVel" connection string is absent from configuration.
            con = new SqlConnection(ConfigurationManager.ConnectionStrings["VelneVel"].ConnectionString);
        }
        /// <summary>
        /// command text to be executed
        /// </summary>
        private string _command;

        public string Command
        {
            get { return _command; }
            set { _command = value; }
        }
        /// <summary>
        /// execute insert update and delete query
        /// </summary>
        public bool ExecuteInsertUpdateAndDelete()
        {
            return ExecuteInsertUpdateAndDelete(new SqlParameter[0]);
        }
        /// <summary>
        /// execute insert update and delete query with parameters
        /// </summary>
        public bool ExecuteInsertUpdateAndDelete(params SqlParameter[] parameters)
        {
            // This uses whatever Command currently holds, so set it before each call.
            SqlCommand cmd = new SqlCommand(Command, con);
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            // The connection opens only when closed, and the finally always closes it, so each
            // call leaves it closed.
            if (ConnectionState.Closed == con.State)
            {
                con.Open();
            }
            int n;
            try
            {
                n = cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Dispose();
                con.Close();
            }
            // Returns true only if at least one row was affected. Exceptions from the query
            // propagate instead of returning false.
            if (n > 0)
                return true;
            else
                return false;
        }
    }
}
