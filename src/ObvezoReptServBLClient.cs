using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace WPFExcelReport
{
    /// <summary>
    /// The contract of the report service: it runs one command's SQL text with its parameters,
    /// given by name, on the ERP database and returns the rows.
    /// </summary>
    [ServiceContract]
    public interface IObvezoReptServBL
    {
        [OperationContract]
        DataSet GetDataSet(string strSQL, Dictionary<string, string> dicParamaters);
    }

    /// <summary>
    /// WCF client of the report service; its endpoint is the setting in App.config.
    /// </summary>
    public class ObvezoReptServBLClient : ClientBase<IObvezoReptServBL>, IObvezoReptServBL
    {
        public DataSet GetDataSet(string strSQL, Dictionary<string, string> dicParamaters)
        {
            return Channel.GetDataSet(strSQL, dicParamaters);
        }
    }
}
