using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows;

namespace WPFExcelReport
{
    public class App
    {
        /// <summary>
        /// Hands SummaryForm the connection, the parameter set and the report-service proxy under
        /// the keys that its SetUp reads, and shows it in a window.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["proxy"] = new ObvezoReptServBLClient();

            SummaryForm summaryForm = new SummaryForm();
            summaryForm.SetUp(dicParamater);
            new Application().Run(new Window { Content = summaryForm });
        }
    }
}
