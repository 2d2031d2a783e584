// Stand-in for the report service ObvezoReptServBL and the ERP's Oracle database behind it, which
// can't be had here: a WCF service on this machine that runs each command's SQL, with its :NAME
// parameters, on an SQLite file and returns the rows as a DataSet. A new file gets schema.sql.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.ServiceModel;
using Mono.Data.Sqlite;
using WPFExcelReport;

namespace ObvezoReptServBL
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ObvezoReptServBL : IObvezoReptServBL
    {
        private readonly string strConnection;

        public ObvezoReptServBL(string strDatabase)
        {
            strConnection = "Data Source=" + strDatabase;
        }

        public DataSet GetDataSet(string strSQL, Dictionary<string, string> dicParamaters)
        {
            DataSet dsResult = new DataSet();
            using (SqliteConnection sqlConnection = new SqliteConnection(strConnection))
            using (SqliteCommand sqlCommand = new SqliteCommand(strSQL, sqlConnection))
            {
                foreach (KeyValuePair<string, string> kvParamater in dicParamaters)
                {
                    sqlCommand.Parameters.AddWithValue(":" + kvParamater.Key, kvParamater.Value);
                }
                new SqliteDataAdapter(sqlCommand).Fill(dsResult);
            }
            return dsResult;
        }

        /// <summary>
        /// Creates the ERP tables when the database file is new and opens the service at the address.
        /// </summary>
        public static ServiceHost Start(string strAddress, string strDatabase)
        {
            ObvezoReptServBL service = new ObvezoReptServBL(strDatabase);
            if (!File.Exists(strDatabase))
            {
                string strSchema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
                service.GetDataSet(strSchema, new Dictionary<string, string>());
            }
            ServiceHost serviceHost = new ServiceHost(service);
            serviceHost.AddServiceEndpoint(typeof(IObvezoReptServBL), new BasicHttpBinding(), strAddress);
            serviceHost.Open();
            return serviceHost;
        }

        public static void Main()
        {
            string strAddress = ConfigurationManager.AppSettings["Address"];
            ServiceHost serviceHost = Start(strAddress, ConfigurationManager.AppSettings["Database"]);
            Console.WriteLine("ObvezoReptServBL stand-in at " + strAddress + "; Enter stops it.");
            Console.ReadLine();
            serviceHost.Close();
        }
    }
}
