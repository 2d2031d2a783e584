/*
 * Fills one production position row (a DataRow with ABPAUFKRS, ABPAUFLFD and ABPAUFPOS) with
 * values from further Oracle queries and copies each query's result table into a DataSet held by
 * the caller. GetABFOLGE finds the supplier name joined through ABFOLGE and LIEFDAT and writes it
 * into the row's FACTORY column. GetABAUFM follows linked ABAUFM/ABPOS positions up to three
 * levels deep to choose a usage label and an article-colour-variant string for USAGE and FABRIC.
 * Both methods build their command on the inherited orlReadCommand, run it through Connect2Proxy,
 * rename the first result table, replace the target's rows of that name and return the target.
 * Exceptions are logged, and the target is returned with whatever was done before the failure.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Linq;
using System.Text;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Media.Converters;


namespace WPFExcelReport
{
    /// <summary>
    /// Both query methods overwrite the inherited orlReadCommand and dsResult fields on every call,
    /// so one instance cannot serve two calls at the same time.
    /// </summary>
    public class SummaryData : BaseFunction
    {

        #region constructor
        public SummaryData()
            : base()
        {
        }

        /// <summary>
        /// SummaryForm creates the helper this way and then assigns OracleDB and proxy. Both must
        /// be set before either Get method runs, because each method starts by calling
        /// OracleDB.CreateCommand.
        /// </summary>
        public SummaryData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }
        #endregion




        /// <summary>
        /// Returns dsTarget with its ABFOLGE table replaced by the supplier rows for the position.
        /// As a side effect, it writes the supplier name into dwABPOS["FACTORY"], which the
        /// caller's query creates as an empty column.
        /// </summary>
        public DataSet GetABFOLGE(DataSet dsTarget, DataRow dwABPOS)
        {

            string strTable = "ABFOLGE";


            #region try/catch
            try
            {

                // A new command starts with an empty parameter list. Reusing the previous command
                // would keep the parameters already added to it.
                orlReadCommand = OracleDB.CreateCommand();


                // DISTINCT together with TRIM on the name collapses repeated supplier links into
                // one row each. Rows whose supplier number is blank are excluded.
                orlReadCommand.CommandText = @"SELECT distinct ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,trim(LSNAME1) as LSNAME1
  FROM ABFOLGE , LIEFDAT WHERE  ABFMANDANT = LSMANDANT
  AND ABFLIEFNR = LSLIEFNR AND TRIM(ABFLIEFNR) IS NOT NULL AND 
  ABFAUFKRS = :ABFAUFKRS AND ABFAUFLFD=:ABFAUFLFD AND ABFAUFPOS=:ABFAUFPOS";
                                          
                // The keys come from the ABP columns of the position row. ToString turns a DBNull
                // key into an empty string.
                orlReadCommand.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                
                dsResult = Connect2Proxy(orlReadCommand);
                ////++++++++Java
                byte[] bytesLable;
                string strLable;
                // The rename must happen before the loops below, because they look the table up by
                // strTable.
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = strTable;
                    dsResult.AcceptChanges();
                }

                foreach (DataRow dwResult in dsResult.Tables[strTable].Rows)
                {
                    foreach (DataColumn dcColumn in dsResult.Tables[strTable].Columns)
                    {

                        // Each character is turned back into a byte as ISO-8859-1, and the bytes
                        // are then read as GB2312. Text that arrived as one character per byte is
                        // thereby rebuilt into Chinese characters. Every value is trimmed along
                        // the way.
                        bytesLable = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwResult[dcColumn.ColumnName].ToString().Trim());
                        strLable = Encoding.GetEncoding("gb2312").GetString(bytesLable);
                        dwResult[dcColumn.ColumnName] = strLable;
                    }
                    // Each result row overwrites FACTORY, so the last row wins. With no rows,
                    // FACTORY keeps its previous value.
                    dwABPOS["FACTORY"] = dwResult["LSNAME1"];
                }


                ////+++++JAVA 数据源丢至Dataset
                foreach (DataTable dtTable in dsResult.Tables)
                {
                    // Clearing before the import makes each call replace, not append to, the rows
                    // left by the previous position.
                    if (dsTarget.Tables.Contains(strTable))
                    {
                     
                        dsTarget.Tables[strTable].Clear();

                    }




                    dsTarget = ImportDataTable(dsTarget, dtTable);
                }

                dsTarget.AcceptChanges();
            }
            catch (Exception Main_Err)
            {
                Tracer.Error(Main_Err.StackTrace, Main_Err);
            }
            #endregion

            return dsTarget;
        }



        /// <summary>
        /// Returns dsTarget with its ABAUFM table replaced by the linked rows for the position.
        /// Each row's USAGE and FABRIC are filled in, and the values decided for the last row are
        /// also written into dwABPOS.
        /// </summary>
        public DataSet GetABAUFM(DataSet dsTarget, DataRow dwABPOS)
        {
            string strTable = "ABAUFM";
            

            #region try/catch
            try
            {

                orlReadCommand = OracleDB.CreateCommand();
             
                // ABAAPOS > '0001' is a string comparison. The ABAVK columns link each ABAUFM row
                // to the ABPOS position it refers to. The two '' columns exist only so that USAGE
                // and FABRIC can be assigned below.
                orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,
  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as USAGE,'' as FABRIC
  from abaufm a,abpos b where a.abamandant = b.abpmandant
  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS
  and ABAAPOS>'0001' AND
  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                
                dsResult = Connect2Proxy(orlReadCommand);
                string strUsage ="";
                string strFabric = "";
                ////++++++Java
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = strTable;
                    strUsage = "";
                    strFabric = "";
                    foreach (DataRow dwABAUFM in dsResult.Tables[strTable].Rows)
                    {
                        // For code R, the label is set directly. FABRIC joins article, colour and
                        // variant with hyphens: for example, ABPART "A1 ", ABPFARBE "RED" and
                        // ABPVAR "01" give "A1-RED-01".
                        if (dwABAUFM["ABPWAKZ"].ToString() == "R")
                        {
                            strUsage = "纬纱";
                            strFabric = dwABAUFM["ABPART"].ToString().Trim() + "-" + dwABAUFM["ABPFARBE"].ToString().Trim() + "-" + dwABAUFM["ABPVAR"].ToString().Trim();
                        }
                        else if(dwABAUFM["ABPWAKZ"].ToString() == "K")
                        {
                            // For code K, the same query runs again, keyed by the linked position,
                            // to move one level down. Every returned row overwrites the values, so
                            // the last sub-row decides.
                            orlReadCommand = OracleDB.CreateCommand();
             
                            orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,
  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as usage,'' as fabric
  from abaufm a,abpos b where a.abamandant = b.abpmandant
  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS
  and ABAAPOS>'0001' AND
  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                         
                            orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFKRS"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwABAUFM["ABPAUFLFD"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFPOS"].ToString();
                            DataSet dsBatch = Connect2Proxy(orlReadCommand);
                            
                            // An empty list of tables resets both values. A table that is returned
                            // but has no rows leaves them unchanged.
                            if (dsBatch.Tables.Count > 0)
                            {
                                foreach (DataRow dwBatch in dsBatch.Tables[0].Rows)
                                {
                                    strUsage = "经纱";
                                    strFabric = dwBatch["ABPART"].ToString().Trim() + "-" + dwBatch["ABPFARBE"].ToString().Trim() + "-" + dwBatch["ABPVAR"].ToString().Trim();
                                }

                            }
                            else
                            {
                                strUsage = "";
                                strFabric = "";
                            }
                        }
                        else if (dwABAUFM["ABPWAKZ"].ToString() == "G")
                        {
                            // For code G, the query moves one level down first. Each sub-row is
                            // then handled like the top level: R sets the values directly, and K
                            // moves one more level down.
                            orlReadCommand = OracleDB.CreateCommand();
             
                            orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,
  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as usage,'' as fabric
  from abaufm a,abpos b where a.abamandant = b.abpmandant
  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS
  and ABAAPOS>'0001' AND
  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                           
                            orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFKRS"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwABAUFM["ABPAUFLFD"].ToString();
                            orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwABAUFM["ABPAUFPOS"].ToString();
                            DataSet dsBatch = Connect2Proxy(orlReadCommand);
                            if (dsBatch.Tables.Count > 0)
                            {
                                foreach (DataRow dwBatch in dsBatch.Tables[0].Rows)
                                {
                                    // Sub-rows with any other code leave the values from earlier
                                    // sub-rows in place.
                                    if (dwBatch["ABPWAKZ"].ToString() == "R")
                                    {
                                        strUsage = "纬纱";
                                        strFabric = dwBatch["ABPART"].ToString().Trim() + "-" + dwBatch["ABPFARBE"].ToString().Trim() + "-" + dwBatch["ABPVAR"].ToString().Trim();
                                    }
                                    else if (dwBatch["ABPWAKZ"].ToString() == "K")
                                    {
                                        orlReadCommand = OracleDB.CreateCommand();

                                        orlReadCommand.CommandText = @"select a.abaaufkrs,a.abaauflfd,a.abaaufpos,b.abpaufkrs,b.abpauflfd,b.abpaufpos,
  b.abpwakz,b.ABPART,b.ABPVAR,b.ABPFARBE,'' as usage,'' as fabric
  from abaufm a,abpos b where a.abamandant = b.abpmandant
  AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS
  and ABAAPOS>'0001' AND
  ABAAUFKRS = :ABAAUFKRS AND ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS";
                       
                                        orlReadCommand.Parameters.Add("ABAAUFKRS", OracleType.NVarChar).Value = dwBatch["ABPAUFKRS"].ToString();
                                        orlReadCommand.Parameters.Add("ABAAUFLFD", OracleType.NVarChar).Value = dwBatch["ABPAUFLFD"].ToString();
                                        orlReadCommand.Parameters.Add("ABAAUFPOS", OracleType.NVarChar).Value = dwBatch["ABPAUFPOS"].ToString();
                                        // This is the third query level. Its rows are taken as
                                        // they are, whatever their own code.
                                        DataSet dsBatch2 = Connect2Proxy(orlReadCommand);
                                        if (dsBatch2.Tables.Count > 0)
                                        {
                                            foreach (DataRow dwBatch2 in dsBatch2.Tables[0].Rows)
                                            {
                                                strUsage = "经纱";
                                                strFabric = dwBatch2["ABPART"].ToString().Trim() + "-" + dwBatch2["ABPFARBE"].ToString().Trim() + "-" + dwBatch2["ABPVAR"].ToString().Trim();
                                            }
                                        }
                                        else
                                        {
                                            strUsage = "";
                                            strFabric = "";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                strUsage = "";
                                strFabric = "";
                            }
                        }
                        else
                        {
                            strUsage = "";
                            strFabric = "";
                        }
                        // These assignments work because the query supplied empty USAGE and FABRIC
                        // columns.
                        dwABAUFM["USAGE"] = strUsage;
                        dwABAUFM["FABRIC"] = strFabric;
                    }
                    // Only the last row's values reach the position. For example, if the rows are
                    // R then X, dwABPOS ends with empty USAGE and FABRIC, because row X reset
                    // them. With no rows, both are written as empty strings.
                    dwABPOS["USAGE"] = strUsage;
                    dwABPOS["FABRIC"] = strFabric;
                   
                }


                ////+++++JAVA 数据源丢至Dataset
                foreach (DataTable dtTable in dsResult.Tables)
                {
                    // As in GetABFOLGE, the rows are cleared before the import so that only this
                    // position's ABAUFM rows remain.
                    if (dsTarget.Tables.Contains(strTable))
                    {
                     
                        dsTarget.Tables[strTable].Clear();

                    }



                    dsTarget = ImportDataTable(dsTarget, dtTable);
                }

                dsTarget.AcceptChanges();
            }
            catch (Exception Main_Err)
            {
                Tracer.Error(Main_Err.StackTrace, Main_Err);
            }
            #endregion

            return dsTarget;
        }



    }


}
