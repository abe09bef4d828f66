/*
 * Calls the service classes directly against the SQL Server stub of SqlServerFixture: connection
 * checks, packed client batches, the release number and the navigator tree. Each result is
 * asserted through S for success, with L as the failure message and D as the data; packed data is
 * unpacked with Misc.UnPackData.
 */
using System.Data;
using System.Linq;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Services;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Соединение и окружение (TSC, TC, GBkVr), выборки клиента (EPD) и навигатор (GNT) через заглушку SQL Server
    /// </summary>
    [Collection("SqlServer")]
    public class ConnectionTests
    {
        private readonly SqlServerFixture m_sql;

        public ConnectionTests(SqlServerFixture sql)
        {
            m_sql = sql;
        }

        [Fact]
        public void TestSqlConnectionTellsSuccessLoginFailedAndFailed()
        {
            // Three outcomes: the stub's own credentials, a wrong password, and a port where
            // nothing listens.
            Assert.Equal("SUCCESS", AuthorizationService.TestSqlConnection(m_sql.ConnectionString).Rt);
            SqCnTrOb wrongPassword = AuthorizationService.TestSqlConnection(m_sql.ConnectionStringFor("wrong"));
            Assert.Equal("LOGIN FAILED", wrongPassword.Rt);
            // The login error names the user, here budget.
            Assert.Contains("budget", wrongPassword.Er);
            // Port 1 on the local address with Connect Timeout=2 keeps the failing case short.
            Assert.Equal("FAILED", AuthorizationService.TestSqlConnection("Data Source=127.0.0.1,1;Initial Catalog=budget;User ID=budget;Password=budget;Connect Timeout=2").Rt);
        }

#pragma warning disable 618
        /// <summary>
        /// Warning 618 (use of an obsolete member) is silenced around this test, because
        /// TestConnection is called.
        /// </summary>
        [Fact]
        public void TestConnectionChecksDatabaseOnlyWhenAsked()
        {
            // With the database check off, even a wrong password yields KSS::OK.
            Assert.Equal("KSS::OK", AuthorizationService.TestConnection(m_sql.ConnectionStringFor("wrong"), false));
            Assert.Equal("KSS::OK", AuthorizationService.TestConnection(m_sql.ConnectionString, true));
            // With the check on, the same wrong password no longer yields KSS::OK.
            Assert.NotEqual("KSS::OK", AuthorizationService.TestConnection(m_sql.ConnectionStringFor("wrong"), true));
        }
#pragma warning restore 618

        [Fact]
        public void ExecutePackedDsRunsClientBatchWithTempTableAndVariable()
        {
            // The temp table lives for the whole batch. The inserts and declare/set return no
            // result set, so only the two selects produce tables: id > 1 leaves row b, and the
            // count is 2.
            string batch = "create table #t (id int, name varchar(50)) insert #t values (1, 'a') insert into #t (id, name) values (2, 'b') "
                + "declare @n int set @n = 1 select * from #t where id > @n select count(*) as cnt from #t";
            // The batch is sent serialized and compressed, the form the client uses.
            ServerQueryResult result = SqlCommon.ExecutePackedDS(m_sql.ConnectionString, Misc.SerializeAndCompress(batch));
            // L serves as the assertion message if the batch fails.
            Assert.True(result.S, result.L);
            DataSet ds = Misc.UnPackData<DataSet>((byte[])result.D);
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal("b", ds.Tables[0].Rows.Cast<DataRow>().Single()["name"]);
            Assert.Equal(2, System.Convert.ToInt32(ds.Tables[1].Rows[0]["cnt"]));
        }

        [Fact]
        public void ExecutePackedDsReturnsSqlErrorAsFailedResult()
        {
            // A missing table produces a failed result rather than an exception, and L carries the
            // SQL error naming the table.
            ServerQueryResult result = SqlCommon.ExecutePackedDS(m_sql.ConnectionString, Misc.SerializeAndCompress("select * from no_such_table"));
            Assert.False(result.S);
            Assert.Contains("no_such_table", result.L);
        }

        [Fact]
        public void GetBksVersionReturnsSeededRelease()
        {
            ServerQueryResult result = Utils.GetBksVersion(m_sql.ConnectionString);
            Assert.True(result.S, result.L);
            Assert.Equal("3.0.1.6", result.D);
        }

        [Fact]
        public void GetNavigatorTreeReturnsSeededRows()
        {
            ServerQueryResult result = NavigatorService.GetNavigatorTree(m_sql.ConnectionString);
            Assert.True(result.S, result.L);
            DataTable tree = Misc.UnPackData<DataTable>((byte[])result.D);
            // The packed DataTable must contain the seeded payment-order node together with its
            // code.
            Assert.Contains(tree.Rows.Cast<DataRow>(), r => (string)r["name"] == "Платёжные поручения" && (string)r["code"] == "DOCUMENTS_0401060");
        }
    }
}
