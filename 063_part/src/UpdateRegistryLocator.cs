/*
 * Returns one fixed registry key path; nothing is looked up.
 */
using System.Data.SqlClient;
using System.Data.OleDb;
using Gardalor;
using ClientUpdate;

public class UpdateRegistryLocator : ServiceBase, IService {
    public string UpdateRegistryKey() {
        // The verbatim string keeps the backslashes literal.
        return @"SOFTWARE\MelneDor\MelneDorClientUpdate";
    }
}
