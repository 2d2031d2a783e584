using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// The base of the documents' data classes: the connection that creates the commands, the
    /// proxy of the report service that runs them, and the lookups that the documents share.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public ObvezoReptServBLClient proxy;
        public OracleCommand orlReadCommand;
        public DataSet dsResult;

        #region constructor
        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            OracleDB = (OracleConnection)DicGlobalPara["OracleDB"];
            proxy = (ObvezoReptServBLClient)DicGlobalPara["proxy"];
        }
        #endregion

        /// <summary>
        /// Sends the command's SQL text and its parameters, by name, through the proxy and returns
        /// the DataSet that the report service gives back.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            Dictionary<string, string> dicParamaters = new Dictionary<string, string>();
            foreach (OracleParameter orlParameter in orlCommand.Parameters)
            {
                dicParamaters[orlParameter.ParameterName] = orlParameter.Value.ToString();
            }
            return proxy.GetDataSet(orlCommand.CommandText, dicParamaters);
        }

        /// <summary>
        /// Copies the rows of dtSource into the table of the same name in dsTarget, which gets a
        /// table with dtSource's columns where it has none, and returns dsTarget.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            if (!dsTarget.Tables.Contains(dtSource.TableName))
            {
                dsTarget.Tables.Add(dtSource.Clone());
            }
            foreach (DataRow dwSource in dtSource.Rows)
            {
                dsTarget.Tables[dtSource.TableName].ImportRow(dwSource);
            }
            return dsTarget;
        }

        /// <summary>
        /// Reads the comment lines that TXTIND holds for one kind and key, in line order, and
        /// returns them as one text, a line each; "" when there are none.
        /// </summary>
        public string GetCommentsFromTXTIND(string strKind, string strKey)
        {
            List<string> lstLines = new List<string>();

            #region try/catch
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = @"SELECT TXTITXT FROM TXTIND
  WHERE TXTISIND = :TXTISIND AND TXTIIND = :TXTIIND ORDER BY TXTIPOS";
                orlReadCommand.Parameters.Add("TXTISIND", OracleType.NVarChar).Value = strKind;
                orlReadCommand.Parameters.Add("TXTIIND", OracleType.NVarChar).Value = strKey;

                dsResult = Connect2Proxy(orlReadCommand);
                byte[] bytesLable;
                foreach (DataRow dwResult in dsResult.Tables[0].Rows)
                {
                    // The same Latin-1 to GB2312 re-decoding as the other lookups.
                    bytesLable = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwResult["TXTITXT"].ToString().Trim());
                    lstLines.Add(Encoding.GetEncoding("gb2312").GetString(bytesLable));
                }
            }
            catch (Exception Main_Err)
            {
                Tracer.Error(Main_Err.StackTrace, Main_Err);
            }
            #endregion

            return string.Join(Environment.NewLine, lstLines);
        }
    }
}
