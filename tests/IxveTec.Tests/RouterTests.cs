/*
 * Tests the router service against the shared fixture. Each path is given as a list of positions,
 * and every adjacent pair becomes one route row. The queries then walk these rows by start
 * position, target and route type. The constructor adds a conveyor device whose protocol entries
 * supply the numbered positions the service accepts.
 */
using DORDEBEXWCS_Core.Seed;
using ELLAVIA.BasicInfo;
using IxveTec.Models;
using IxveTec.Service;
using Newtonsoft.Json;
using Xunit;

namespace IxveTec.Tests
{
    [Collection("Program")]
    public class RouterTests
    {
        private readonly ProgramFixture _fixture;

        /// <summary>
        /// xUnit builds a new instance for each test while the database is shared, so the insert is
        /// guarded to run only once.
        /// </summary>
        public RouterTests(ProgramFixture fixture)
        {
            _fixture = fixture;
            var db = _fixture.Get<DBContext>().Db;
            if (db.Queryable<Dt_DeviceInfo>().Where(x => x.DeviceCode == "CL01").ToList().Count == 0)
            {
                db.Insertable(new Dt_DeviceInfo { Id = 10, DeviceCode = "CL01", DeviceName = "1号输送线", DeviceType = "CommonConveyorLine", DeviceStatus = "0", DeviceIp = "127.0.0.1", DevicePort = 1, DevicePlcType = "SiemensS7" }).ExecuteCommand();
                db.Insertable(new[] { "1001", "1002", "1003", "1004" }.Select(x => new Dt_DeviceProtocol { DeviceId = 10, DeviceChildCode = x, DeviceProDataBlock = "DB1", DeviceProDataType = "int", DeviceProParamName = "Barcode", DeviceProParamType = "Read" }).ToList()).ExecuteCommand();
            }
        }

        /// <summary>
        /// Each argument is either "position" or "position/child". The part after the slash becomes
        /// ChildPositionCode, and without a slash it stays null.
        /// </summary>
        private static List<RoutersAddDTO> Path(params string[] positions)
        {
            return positions.Select(x => x.Split('/')).Select(x => new RoutersAddDTO { PositionCode = x[0], ChildPositionCode = x.Length > 1 ? x[1] : null }).ToList();
        }

        [Fact]
        public void AddRouters_RecordsInboundAndOutboundPaths_AndTheQueriesWalkThem()
        {
            var service = _fixture.Get<IRouterService>();
            // Only the last element carries the stacker crane's row, column and layer, and these
            // end up on the final route.
            var inbound = Path("1001", "1002", "SC01");
            inbound[2].SCRow = "1";
            inbound[2].SCColumn = "2";
            inbound[2].SCLayer = "3";
            Assert.True(service.AddRouters(inbound, 1).Status);
            Assert.True(service.AddRouters(Path("SC01", "1003", "1004/1005"), 2).Status);
            // Two paths of three positions each give two routes apiece, so four rows are expected.
            int count = _fixture.Get<DBContext>().Db.Queryable<Dt_Router>().ToList().Count;
            // Adding the same inbound path again still reports success but adds no rows, as the
            // recount shows.
            Assert.True(service.AddRouters(inbound, 1).Status);
            Assert.Equal(4, count);
            Assert.Equal(count, _fixture.Get<DBContext>().Db.Queryable<Dt_Router>().ToList().Count);

            // From 1002 the only step is to the crane itself, so the route is marked as the end
            // and carries the coordinates 1, 2 and 3 as numbers.
            var end = service.QueryNextRoutes("1002", "SC01").Single();
            Assert.Equal(("SC01", "SC01", true, 1, 2, 3), (end.ChildPosi, end.ChildPosiDeviceCode, end.IsEnd, end.SrmRow, end.SrmColumn, end.SrmLayer));
            Assert.Equal("1002", service.QueryNextRoutes("1001", "SC01", 1).Single().NextPosi);
            // The same start and target under route type 2 finds nothing, because only type 1
            // holds that path.
            Assert.Empty(service.QueryNextRoutes("1001", "SC01", 2));
            // The outbound path gave 1004 the child code 1005, and the query matches on that child
            // code.
            Assert.Equal("1005", service.QueryNextRoutes("1003", "1005").Single().ChildPosi);
            Assert.Empty(service.QueryNextRoutes("1001", "9999"));

            Assert.Equal(new[] { "1001", "1003", "1005" }, service.QueryAllPositions("CL01"));
            // In the type-2 path the child code 1005 appears in place of 1004.
            Assert.Equal("[{\"Type\":1,\"DeviceCodes\":[\"1001\",\"1002\",\"SC01\"]},{\"Type\":2,\"DeviceCodes\":[\"SC01\",\"1003\",\"1005\"]}]", JsonConvert.SerializeObject(service.GetAllWholeRouters()));
        }

        [Fact]
        public void AddRouters_RefusesRepeatedOrUnknownPositions()
        {
            var service = _fixture.Get<IRouterService>();
            // Each case below is rejected on its own rule: a repeated child code, a repeated root
            // position, a child code equal to the start position, and a position that belongs to
            // no protocol entry.
            Assert.Equal("子位置编号重复", service.AddRouters(Path("1001/A", "1002/A"), 1).Message);
            Assert.Equal("根位置编号重复", service.AddRouters(Path("1001", "1002", "1001"), 1).Message);
            Assert.Equal("输入数据起点位置编号与子位置编号相同", service.AddRouters(Path("1003", "1004/1003"), 2).Message);
            Assert.False(service.AddRouters(Path("1001", "9999"), 1).Status);
        }
    }
}
