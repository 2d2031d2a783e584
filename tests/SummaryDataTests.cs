/*
 * Runs SummaryData's lookups against a local report service that ErpService starts on a fresh
 * SQLite file and fills with ERP rows through the same proxy the tests use. Each value is stored
 * as GB2312 bytes read as Latin-1, so the lookups must re-decode it to match the expected Chinese
 * text. The three tests share one ErpService and only read its rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using WPFExcelReport;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The report service stand-in at the address of src/App.config, on a new SQLite file holding
    /// ERP rows whose text is GB2312 read as Latin-1.
    /// </summary>
    public class ErpService : IDisposable
    {
        public readonly ObvezoReptServBLClient proxy = new ObvezoReptServBLClient();
        private readonly ServiceHost serviceHost;

        public ErpService()
        {
            // A new file name each run makes Start find no file and create the tables from
            // schema.sql, so every fixture begins with empty tables.
            string strDatabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // The host listens at the client's own configured endpoint address, so the proxy needs
            // no further setup to reach it.
            serviceHost = ObvezoReptServBL.ObvezoReptServBL.Start(proxy.Endpoint.Address.Uri.ToString(), strDatabase);

            Insert("LIEFDAT", "00", "L1", "一厂");
            Insert("LIEFDAT", "00", "L2", "二厂");
            Insert("ABFOLGE", "00", "GP", "000001", "001", "L1");
            Insert("ABFOLGE", "00", "GP", "000002", "001", "L2");
            // Position 2 is inserted before position 1, so the comment test shows that the lines
            // come back ordered by TXTIPOS, not in insertion order.
            Insert("TXTIND", "ABP", "GP000001001", "2", "第二行");
            Insert("TXTIND", "ABP", "GP000001001", "1", "第一行");
            // GP-000001-001 takes weft from R position RA-000010-002; GP-000002-001 takes a
            // material from K position KA-000020-001, whose own material is yarn YA-000030-002.
            Insert("ABAUFM", "00", "GP", "000001", "001", "0002", "RA", "000010", "002");
            // The expected weft FABRIC "W1-02-B" uses this row's W1, then 02, then B.
            Insert("ABPOS", "00", "RA", "000010", "002", "RA", "20260105", "W1", "B", "02", "0", "", "R");
            Insert("ABAUFM", "00", "GP", "000002", "001", "0002", "KA", "000020", "001");
            Insert("ABPOS", "00", "KA", "000020", "001", "KA", "20260105", "K1", "A", "01", "0", "", "K");
            Insert("ABAUFM", "00", "KA", "000020", "001", "0002", "YA", "000030", "002");
            // The warp lookup must go GP-000002-001 to KA-000020-001 to YA-000030-002 and read
            // this row to get "Y9-03-C".
            Insert("ABPOS", "00", "YA", "000030", "002", "YA", "20260105", "Y9", "C", "03", "0", "", "R");
        }

        private void Insert(string strTable, params string[] values)
        {
            Dictionary<string, string> dicParamaters = new Dictionary<string, string>();
            for (int i = 0; i < values.Length; i++)
            {
                // Keys P0, P1 and so on become the :P0, :P1 placeholders below; the service
                // prefixes ':' to each key, so each name binds its own value.
                dicParamaters["P" + i] = Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(values[i]));
            }
            proxy.GetDataSet("INSERT INTO " + strTable + " VALUES (" + string.Join(",", dicParamaters.Keys.Select(k => ":" + k)) + ")", dicParamaters);
        }

        public void Dispose()
        {
            serviceHost.Close();
        }
    }

    /// <summary>
    /// One ErpService is shared by all tests in this class, so no test may change its rows.
    /// </summary>
    public class SummaryDataTests : IClassFixture<ErpService>
    {
        private readonly SummaryData m_Data;
        private readonly DataTable dtABPOS = new DataTable("ABPOS");

        public SummaryDataTests(ErpService erpService)
        {
            // As SummaryForm.SetUp joins them.
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["proxy"] = erpService.proxy;
            m_Data = new SummaryData(dicParamater);
            m_Data.OracleDB = (OracleConnection)dicParamater["OracleDB"];
            m_Data.proxy = erpService.proxy;

            foreach (string strColumn in new[] { "ABPAUFKRS", "ABPAUFLFD", "ABPAUFPOS", "FACTORY", "USAGE", "FABRIC" })
            {
                dtABPOS.Columns.Add(strColumn);
            }
        }

        private DataRow Order(string strAUFLFD)
        {
            // Columns run ABPAUFKRS, ABPAUFLFD, ABPAUFPOS, then empty FACTORY, USAGE and FABRIC
            // for the lookups to fill.
            return dtABPOS.Rows.Add("GP", strAUFLFD, "001", "", "", "");
        }

        [Fact]
        public void GetABFOLGE_WritesTheDecodedFactoryAndKeepsOnlyTheLatestOrder()
        {
            DataSet dsTarget = new DataSet();
            DataRow dwFirst = Order("000001");
            DataRow dwSecond = Order("000002");

            dsTarget = m_Data.GetABFOLGE(dsTarget, dwFirst);
            Assert.Equal("一厂", dwFirst["FACTORY"]);

            dsTarget = m_Data.GetABFOLGE(dsTarget, dwSecond);
            Assert.Equal("二厂", dwSecond["FACTORY"]);
            // Both calls use the same dsTarget, yet the test expects one ABFOLGE row, that of the
            // second order.
            DataRow dwABFOLGE = Assert.Single(dsTarget.Tables["ABFOLGE"].Rows.Cast<DataRow>());
            Assert.Equal("000002", dwABFOLGE["ABFAUFLFD"]);
        }

        [Fact]
        public void GetABAUFM_FindsWeftFromRAndWarpYarnThroughK()
        {
            DataSet dsTarget = new DataSet();
            DataRow dwWeft = Order("000001");
            DataRow dwWarp = Order("000002");

            dsTarget = m_Data.GetABAUFM(dsTarget, dwWeft);
            Assert.Equal("纬纱", dwWeft["USAGE"]);
            Assert.Equal("W1-02-B", dwWeft["FABRIC"]);

            dsTarget = m_Data.GetABAUFM(dsTarget, dwWarp);
            Assert.Equal("经纱", dwWarp["USAGE"]);
            Assert.Equal("Y9-03-C", dwWarp["FABRIC"]);
            DataRow dwABAUFM = Assert.Single(dsTarget.Tables["ABAUFM"].Rows.Cast<DataRow>());
            Assert.Equal("000002", dwABAUFM["ABAAUFLFD"]);
        }

        [Fact]
        public void GetCommentsFromTXTIND_JoinsTheDecodedLinesInOrder()
        {
            Assert.Equal("第一行" + Environment.NewLine + "第二行", m_Data.GetCommentsFromTXTIND("ABP", "GP000001001"));
            // GP000002001 has no TXTIND rows, so the joined text is "".
            Assert.Equal("", m_Data.GetCommentsFromTXTIND("ABP", "GP000002001"));
        }
    }
}
