/*
 * Wraps four SQL Server stored procedures that clear, delete, insert and list role and action
 * permissions on one resource. Each method splits its resource identifier on '|' into a root and
 * an extension and opens its own connection from CONNECTION. It then runs one procedure and
 * disposes the command and connection through using blocks. Only the connection string is shared,
 * so the methods can be called in any order, and errors inside the try blocks go to a message box.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace MinoTia.Security.ResourceSecurityProperties.Forms {


    public class TestServer {
        /// <summary>
        /// The application config's connection string AUTHZ; without one, Integrated Security=SSPI,
        /// so the procedures run under the Windows account of the user running the tool.
        /// </summary>
        private string CONNECTION = System.Configuration.ConfigurationManager.ConnectionStrings["AUTHZ"] != null ? System.Configuration.ConfigurationManager.ConnectionStrings["AUTHZ"].ConnectionString : @"Data Source=dbserver.example\INSTANCE;Initial Catalog=AUTHZ;Persist Security Info=False;Integrated Security=SSPI";


        /// <summary>
        /// As in the other methods, an error, including one from a resourceID with no '|', is shown
        /// in a message box and not rethrown.
        /// </summary>
        public void ClearPermissionsForResource(string resourceID) {

            // Split runs before the try, so a null resourceID throws here and reaches the caller
            // instead of the message box.
            string[] arrResource = resourceID.Split('|');

            try {


                using (SqlConnection conn = new SqlConnection(CONNECTION)) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.CommandText = "CLEAR_PERMISSIONS_FOR_RESOURCE";

                        // Both parts go out as NVarChar with a size of 250, so at most 250
                        // characters of each are sent.
                        cmd.Parameters.Add("@RESOURCE_ROOT", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@RESOURCE_EXTENSION", SqlDbType.NVarChar, 250);

                        // For "Root|Ext", the root is "Root" and the extension "Ext". For "Root",
                        // arrResource has one element, so reading index 1 on the next line throws
                        // inside the try and the procedure never runs.
                        cmd.Parameters["@RESOURCE_ROOT"].Value = arrResource[0];
                        cmd.Parameters["@RESOURCE_EXTENSION"].Value = arrResource[1];

                        // The affected-row count is dropped, so a resource with nothing to clear
                        // looks the same as a successful clear.
                        cmd.ExecuteNonQuery();
                    }
                }
            } catch (Exception err) {
                // The method then returns normally, so a caller cannot tell a failure from
                // success.
                MessageBox.Show(err.ToString());
            }
        }

        public void DeletePermissionForResourceAndOperation(string resourceID, string roleGUID, string actionGUID) {

            // Only the first two pieces are used: "Site|Page|X" gives root "Site" and extension
            // "Page", and "X" is ignored.
            string[] arrResource = resourceID.Split('|');

            try {


                using (SqlConnection conn = new SqlConnection(CONNECTION)) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.CommandText = "DEL_RESOURCE_POLICIES";

                        cmd.Parameters.Add("@RESOURCE_ROOT", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@RESOURCE_EXTENSION", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@ROLE_ID", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@ACTION_ID", SqlDbType.NVarChar, 250);

                        cmd.Parameters["@RESOURCE_ROOT"].Value = arrResource[0];
                        cmd.Parameters["@RESOURCE_EXTENSION"].Value = arrResource[1];
                        // The role and action identifiers are passed as text without being checked
                        // as GUIDs here.
                        cmd.Parameters["@ROLE_ID"].Value = roleGUID;
                        cmd.Parameters["@ACTION_ID"].Value = actionGUID;

                        cmd.ExecuteNonQuery();
                    }
                }
            } catch (Exception err) {
                MessageBox.Show(err.ToString());
            }                
        }

        public void InsertPermissionForResourceAndOperation(string resourceID, string roleGUID, string actionGUID) {

            string[] arrResource = resourceID.Split('|');

            try {


                using (SqlConnection conn = new SqlConnection(CONNECTION)) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;

                        // This method takes the same arguments and parameters as the delete method
                        // and differs only in the procedure it runs.
                        cmd.CommandText = "INS_RESOURCE_POLICIES";

                        cmd.Parameters.Add("@RESOURCE_ROOT", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@RESOURCE_EXTENSION", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@ROLE_ID", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@ACTION_ID", SqlDbType.NVarChar, 250);

                        cmd.Parameters["@RESOURCE_ROOT"].Value = arrResource[0];
                        cmd.Parameters["@RESOURCE_EXTENSION"].Value = arrResource[1];
                        cmd.Parameters["@ROLE_ID"].Value = roleGUID;
                        cmd.Parameters["@ACTION_ID"].Value = actionGUID;

                        cmd.ExecuteNonQuery();
                    }
                }
            } catch (Exception err) {
                MessageBox.Show(err.ToString());
            }

        }

        /// <summary>
        /// Returns null on any error and otherwise one entry per row, from its ROLE_ID and
        /// ACTION_ID; callers must handle both.
        /// </summary>
        public System.Collections.Generic.List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation> GetConnectedRolesAndOperations(string resourceID) {

            // The list is created before the query, so a resource with no rows returns an empty
            // list, which differs from the null returned on error.
            System.Collections.Generic.List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation> arrConnected = new System.Collections.Generic.List<MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation>();

            string[] arrResource = resourceID.Split('|');

            try {

                using (SqlConnection conn = new SqlConnection(CONNECTION)) {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand()) {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "GET_ROLES_OPERATIONS";
                        cmd.Parameters.Add("@RESOURCE_ROOT", SqlDbType.NVarChar, 250);
                        cmd.Parameters.Add("@RESOURCE_EXTENSION", SqlDbType.NVarChar, 250);

                        cmd.Parameters["@RESOURCE_ROOT"].Value = arrResource[0];
                        cmd.Parameters["@RESOURCE_EXTENSION"].Value = arrResource[1];
                        // The reader is disposed before the command and connection around it.
                        using (SqlDataReader dr = cmd.ExecuteReader()) {
                            while (dr.Read()) {
                                // A value that is not a GUID, or a DBNull that converts to an
                                // empty string, makes the Guid constructor throw. The rows already
                                // read are then discarded, and the catch returns null.
                                arrConnected.Add(new MinoTia.Security.Authorization.PolicyAdministrationPoint.Role_Operation { RoleGuid = new Guid(dr["ROLE_ID"].ToString()), OperationGuid = new Guid(dr["ACTION_ID"].ToString()) });
                            }
                        }
                    }
                }

            } catch (Exception err) {
                MessageBox.Show(err.ToString());
                return null;
            }

            return arrConnected;

        }
    }
}
