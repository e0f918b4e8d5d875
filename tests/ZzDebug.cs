using System;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Framework.manager;
using Xunit;
using Xunit.Abstractions;
namespace JalvaTor.Brivaria_certificate.Tests {
    [Collection("Db")]
    public class ZzDebug {
        ITestOutputHelper o;
        public ZzDebug(DbFixture db, ITestOutputHelper o) { this.o = o; db.ClearAllTables(); }
        [Fact]
        public void Dbg() {
            var g = GoodsManager.Instance.createModel(new Goods("apple"));
            Console.Error.WriteLine("id " + g.Id);
            var s = NHibernateSessionManager.Instance.GetSession();
            Console.Error.WriteLine("count in session " + s.CreateSQLQuery("select count(*) from goods").UniqueResult());
            Console.Error.WriteLine("crit " + s.CreateCriteria(typeof(Goods)).List().Count);
            NHibernateSessionManager.Instance.CloseSession();
            s = NHibernateSessionManager.Instance.GetSession();
            Console.Error.WriteLine("count new session " + s.CreateSQLQuery("select count(*) from goods").UniqueResult());
            Console.Error.WriteLine("crit " + s.CreateCriteria(typeof(Goods)).List().Count);
            Console.Error.WriteLine("db " + s.Connection.Database + " " + s.Connection.ConnectionString);
        }
    }
}
