/*
 * Runs a yarn summary report when a button is clicked. It queries GP production positions between
 * two typed dates, re-decodes their text, enriches each position through SummaryData, and exports
 * the result to an Excel file that it then opens. SetUp must run before the click: it takes the
 * Oracle connection, the proxy and the parameter set from the dictionary and passes the connection
 * and proxy on to the SummaryData helper. Every query in the click handler and the helper uses
 * that shared connection and proxy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;

using System.Data.OracleClient;

using System.Xml.XPath;

using www.serviciipeweb.ro.iafblog.ExportDLL;


namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for SummaryForm.xaml
    /// </summary>

    public partial class SummaryForm : ReflectionStudio.Components.UserControls.DocumentBase
    {

        #region Global Area
        /// <summary>
        /// The connection and proxy are taken from the SetUp dictionary and assigned to m_Data, and
        /// all queries run through them.
        /// </summary>
        public OracleConnection OracleDB;
        public ObvezoReptServBLClient proxy;

        public OracleCommand orlReadCommand = new OracleCommand();

        System.Collections.Generic.Dictionary<string, object> dicParamater;

        /// <summary>
        /// setUI accumulates the ABPOS table and the tables added by the helper. It is emptied at
        /// the start of every report run.
        /// </summary>
        public DataSet setUI = new DataSet();
        public DataSet dsResult;
        private SummaryData m_Data;
        public DataRow dwABPOS;
        public DataSet dsParamaters;

        #endregion



        public SummaryForm()
        {
            InitializeComponent();
            this.Name = "报表";
        }

        /// <summary>
        /// The casts throw if the dictionary lacks OracleDB, dsParamaters or proxy, or if the
        /// values have other types.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;


            
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            this.dsParamaters = (DataSet)dicParamater["dsParamaters"];
            this.proxy = (ObvezoReptServBLClient)dicParamater["proxy"];

            orlReadCommand = OracleDB.CreateCommand();
            // This command is replaced by a new one on every report click.
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";


            // The helper gets the same connection and proxy objects. Its constructor alone does
            // not set them.
            m_Data = new SummaryData(dicParamater);
            m_Data.OracleDB = this.OracleDB;
            m_Data.proxy = this.proxy;
            
        }


        private void ProductionYarnSumm_Click(object sender, EventArgs e)
        {
            #region try/catch
            
            DataSet dsExport = new DataSet();

            // Clearing setUI first stops tables from an earlier click being imported into again.
            SummaryDataInitDataBinding();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // The empty FACTORY, USAGE, FABRIC and COMMENTS columns are placeholders filled
                // per row later. WEI divides ABPSOLLMENGE5 by 100, so 12345 becomes 123.45.
                orlReadCommand.CommandText = @" SELECT Distinct '' as FACTORY,ABPAUFKRS||'-'||ABPAUFLFD||'-'||ABPAUFPOS AS ORDERNO,
  ABPAUFKRS,ABPAUFLFD,ABPAUFPOS,ABPSTARTDAT,
  TRIM(ABPART)||'-'||ABPVAR YARN,TRIM(GSAGARNNR)||TRIM(GSGARNBEZ)||TRIM(GSHANDLNR) AS DES,
  ABPFARBE,GSCBEZ,ABPSOLLMENGE5/100 AS WEI,
   ABPLTVORL, '' as USAGE,'' as FABRIC, '' as COMMENTS
  FROM ABPOS,GSDAT,GSCOLOR WHERE ABPMANDANT = GSMANDANT AND ABPART = GSART AND ABPVAR = GSVAR
  AND ABPMANDANT = GSCMANDANT AND ABPART = GSCART AND ABPVAR = GSCVAR AND ABPFARBE = GSCFARBE
  AND ABPAUFART = 'GP' " +
                  " AND ABPSTARTDAT >:STARTDATE AND ABPSTARTDAT <:ENDDATE";
                // Both dates are passed as text, and the comparisons are strict, so positions
                // starting exactly on either date are excluded.
                orlReadCommand.Parameters.Add("STARTDATE", OracleType.NVarChar).Value = STARTDATE.Text;
                orlReadCommand.Parameters.Add("ENDDATE", OracleType.NVarChar).Value = ENDDATE.Text;

                dsExport = m_Data.Connect2Proxy(orlReadCommand);
                ////++++++Java
                byte[] bytesLable;
                string strLable;
                if (dsExport.Tables.Count > 0)
                {
                    dsExport.Tables[0].TableName = "ABPOS";
                }
                // This applies the same Latin-1 to GB2312 re-decoding as SummaryData, across every
                // column of every row.
                foreach (DataRow dwResult in dsExport.Tables["ABPOS"].Rows)
                {
                    foreach (DataColumn dcColumn in dsExport.Tables["ABPOS"].Columns)
                    {

                        bytesLable = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwResult[dcColumn.ColumnName].ToString().Trim());
                        strLable = Encoding.GetEncoding("gb2312").GetString(bytesLable);
                        dwResult[dcColumn.ColumnName] = strLable;
                    }
                }


                ////+++++JAVA 数据源丢至Dataset
                string strOrdNum;
                foreach (DataTable dtTable in dsExport.Tables)
                {
                    
                    // ImportDataTable returns the DataSet to use. The loop then works on setUI's
                    // ABPOS table, not on dsExport.
                    this.setUI = m_Data.ImportDataTable(this.setUI, dtTable);

                    DataTable dtABPOS = this.setUI.Tables["ABPOS"];

                   
                    // For each position, FACTORY is filled first, then USAGE and FABRIC, then
                    // COMMENTS. Each helper call also refreshes the ABFOLGE and ABAUFM tables in
                    // setUI for this position.
                    foreach(DataRow dwABPOS in dtABPOS.Rows)
                    {
                        this.setUI = m_Data.GetABFOLGE(this.setUI, dwABPOS);
                        this.setUI = m_Data.GetABAUFM(this.setUI, dwABPOS);
                        //获取comments
                        strOrdNum = dwABPOS["ABPAUFKRS"].ToString() +
                                    dwABPOS["ABPAUFLFD"].ToString() +
                                    dwABPOS["ABPAUFPOS"].ToString();

                        dwABPOS["COMMENTS"] = m_Data.GetCommentsFromTXTIND("ABP", strOrdNum);

                    }
               

                }

                #region First Data
                // Only the ABPOS table is exported, and an existing file at this fixed path is
                // written over.
                CollectionRenderProperties.ExportTo(this.setUI.Tables["ABPOS"], ExportToFormat.Excel,
                   @"C:\obvezo.w\Report\ProductionYarnSumm.xlsx");

                // Excel is started on the file that was just written. An export failure jumps to
                // the catch block, so Excel is not started.
                System.Diagnostics.Process.Start("EXCEL.EXE",
                    @"C:\obvezo.w\Report\ProductionYarnSumm.xlsx");
            }
                #endregion
            catch (Exception Main_Err)
            {
                Tracer.Error(Main_Err.StackTrace, Main_Err);
            }
            #endregion
            

        }

        /// <summary>
        /// AcceptChanges after Clear leaves the emptied DataSet with no pending changes.
        /// </summary>
        private void SummaryDataInitDataBinding()
        {

            this.setUI.Tables.Clear();
            this.setUI.AcceptChanges();


        }



    }

}
