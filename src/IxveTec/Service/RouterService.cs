/*
 * Maintains and queries a table of Dt_Router rows, each a hop from StartPosi to NextPosi with an
 * optional ChildPosi, an in/out type and an IsEnd flag marking a path's last hop. The query
 * methods walk these hops backward from a destination by recursing on each hop's StartPosi.
 * QueryNextRoutes queries the database again at every level, while GetAllWholeRouters loads all
 * routes once and lets GetPreviousRoutes recurse over that list. AddRouters turns an ordered list
 * of positions into consecutive hops, validates them, drops hops already stored for that type and
 * saves the rest. QueryNextRoutes and QueryAllPositions swallow exceptions and return their list,
 * while AddRouters reports failures in its response.
 */
using IxveTec.Models;
using IxveTec.Repository;
using DORDEBEXWCS_Core.BaseServices;
using SqlSugar;
using System.Collections.Generic;
using DORDEBEXWCS_Core.Helper;
using DORDEBEXWCS_Core.Enums;
using System;
using System.Linq;
using DORDEBEXWCS_Core;
using ELLAVIA.BasicInfo;

namespace IxveTec.Service
{
    public class RouterService : ServiceBase<Dt_Router, IRouterRepository>, IRouterService
	{
        private readonly IDeviceProtocolRepository _deviceProtocolRepository;
        /// <summary>
        /// Used in AddRouters to join device info with protocol rows so each position code can be
        /// mapped to its owning device.
        /// </summary>
        private readonly IDeviceInfoRepository _deviceInfoRepository;

        public RouterService(IRouterRepository BaseDal,
                            IDeviceProtocolRepository deviceProtocolRepository,
                            IDeviceInfoRepository deviceInfoRepository)
        : base(BaseDal)
        {
            _deviceProtocolRepository = deviceProtocolRepository;
            _deviceInfoRepository = deviceInfoRepository;
        }

        /// <summary>
        /// 查询路由表
        /// </summary>
        /// <param name="startPosi">起点位置</param>
        /// <param name="endPosi">终点位置</param>
        /// <returns></returns>
        public List<Dt_Router> QueryNextRoutes(string startPosi, string endPosi)
        {
            var list = new List<Dt_Router>();
            try
            {
                // Finds hops arriving at endPosi as either their next or child position; ordering
                // by IsEnd descending puts final hops first in the loop.
                var routes = base.BaseDal.QueryData(x => (x.NextPosi == endPosi || x.ChildPosi == endPosi), new Dictionary<string, OrderByType> { { "IsEnd", OrderByType.Desc } });
                if (routes.Count > 0)
                {
                    foreach (var route in routes)
                    {
                        // A hop already leaving startPosi is a first hop and is kept; any other
                        // hop is resolved by recursing with its own StartPosi as the new
                        // destination, keeping only returned hops that leave startPosi,
                        // deduplicated by Id. Example: hops A→B and B→C with start A and end C:
                        // B→C recurses to end B, which finds A→B, so the result is [A→B].
                        if (route.StartPosi == startPosi && !list.Any(x => x.Id == route.Id))
                        {
                            list.Add(route);
                        }

                        else
                        {
                            var nextRoutes = QueryNextRoutes(startPosi, route.StartPosi);
                            foreach (var nextRoute in nextRoutes)
                            {
                                if (nextRoute.StartPosi == startPosi && !list.Any(x => x.Id == nextRoute.Id))
                                {
                                    list.Add(nextRoute);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Caught just below, so an unconfigured segment yields an empty list at this
                    // level and an outer recursion adds nothing from it.
                    throw new Exception($"该路径未配置或配置错误,请检查设备路由信息,起点:【{startPosi}】,终点:【{endPosi}】");
                }
            }
            catch (Exception) { }

            return list;
        }

        /// <summary>
        /// 查询路由表
        /// </summary>
        /// <param name="startPosi">起点位置</param>
        /// <param name="endPosi">终点位置</param>
        /// <param name="routeType">路由类型</param>
        /// <returns></returns>
        public List<Dt_Router> QueryNextRoutes(string startPosi, string endPosi,int routeType)
        {
            var list = new List<Dt_Router>();
            try
            {
                // Same backward walk as the two-argument overload, but every level, including the
                // recursive ones, only considers hops whose InOutType equals routeType.
                var routes = base.BaseDal.QueryData(x => (x.NextPosi == endPosi || x.ChildPosi == endPosi)&&x.InOutType==routeType, new Dictionary<string, OrderByType> { { "IsEnd", OrderByType.Desc } });
                if (routes.Count > 0)
                {
                    foreach (var route in routes)
                    {
                        if (route.StartPosi == startPosi && !list.Any(x => x.Id == route.Id))
                        {
                            list.Add(route);
                        }

                        else
                        {
                            var nextRoutes = QueryNextRoutes(startPosi, route.StartPosi, routeType);
                            foreach (var nextRoute in nextRoutes)
                            {
                                if (nextRoute.StartPosi == startPosi && !list.Any(x => x.Id == nextRoute.Id))
                                {
                                    list.Add(nextRoute);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Swallowed like in the other overload, so the caller only sees an empty list.
                    throw new Exception($"该路径未配置或配置错误,请检查设备路由信息,起点:【{startPosi}】,终点:【{endPosi}】");
                }
            }
            catch (Exception) { }

            return list;
        }

        /// <summary>
        /// 查询设备所有位置编号(入库+出库)
        /// </summary>
        /// <param name="deviceCode"></param>
        /// <returns></returns>
        public List<string> QueryAllPositions(string deviceCode)
        {
            var list = new List<string>();
            try
            {
                //根据设备编号查入库起始位置
                var instartRouters = base.BaseDal.QueryData(x => x.ChildPosiDeviceCode == deviceCode && x.InOutType == RouterInOutType.Stock.ObjToInt()).Select(x => x.StartPosi).GroupBy(x => x).Select(x => x.Key).ToList();
                //根据设备编号查出库终点位置
                var outendRouters = base.BaseDal.QueryData(x => x.ChildPosiDeviceCode == deviceCode && x.InOutType == RouterInOutType.Out.ObjToInt()).Select(x => x.ChildPosi).GroupBy(x => x).Select(x => x.Key).ToList();

                // Inbound hops contribute the positions where this device's route starts, outbound
                // hops the child positions where it ends; the merged list is deduplicated by the
                // GroupBy on return.
                list.AddRange(instartRouters);
                list.AddRange(outendRouters);
                return list.GroupBy(x => x).Select(x => x.Key).ToList();
            }
            catch { }

            // Reached only when an exception was swallowed above.
            return list;
        }

        /// <summary>
        /// 获取所有路由路径(先查询所有终点，反向递归起点)
        /// </summary>
        /// <returns></returns>
        public List<object> GetAllWholeRouters()
        {
            List<object> allWholeRouters = new List<object>();
            // All routes are loaded once so GetPreviousRoutes can recurse in memory without
            // further queries.
            var allRouters = base.BaseDal.QueryData(x => true);
            foreach (var item in allRouters.Where(x => x.IsEnd).OrderBy(x => x.Id).ToList())
            {
                // Each path string starts at the final hop's ChildPosi and then lists predecessors
                // in backward order; the trailing comma left by GetPreviousRoutes is trimmed
                // before joining.
                string value = $"{item.ChildPosi},";
                // The hop's own type is passed so the backward walk stays within inbound or
                // outbound routes.
                var previousRoutes = GetPreviousRoutes(item.StartPosi, allRouters, item.InOutType);
                if (!string.IsNullOrEmpty(previousRoutes))
                {
                    if (previousRoutes.EndsWith(","))
                    {
                        previousRoutes = previousRoutes.Substring(0, previousRoutes.Length - 1);
                    }
                    value += previousRoutes;
                }

                if (item.InOutType == RouterInOutType.Stock.ObjToInt())
                {
                    // Reversing turns the backward string into origin-first order. Example: hops
                    // A→B and B→C, with B→C marked IsEnd and ChildPosi C2, give "C2,B,A", listed
                    // as [A, B, C2].
                    List<string> list = value.Split(",").Reverse().ToList();
                    object obj = new { Type = RouterInOutType.Stock, DeviceCodes = list };
                    allWholeRouters.Add(obj);
                }
                else
                {
                    // Any type other than Stock is labelled Out here.
                    List<string> list = value.Split(",").Reverse().ToList();
                    object obj = new { Type = RouterInOutType.Out, DeviceCodes = list };
                    allWholeRouters.Add(obj);
                }
            }

            return allWholeRouters;
        }

        /// <summary>
        /// 递归获取起点及其之前的所有位置
        /// </summary>
        /// <param name="startPosi"></param>
        /// <param name="allRouters"></param>
        /// <param name="routerType"></param>
        /// <returns></returns>
        private string GetPreviousRoutes(string startPosi, List<Dt_Router> allRouters,int routerType)
        {
            // Builds startPosi followed depth-first by every predecessor chain; when several hops
            // lead into the same position, all their chains are concatenated, so the result is a
            // flattened tree rather than a single path.
            string result = string.Empty;
            if (!string.IsNullOrEmpty(startPosi))
            {
                if (!result.EndsWith(","))
                {
                    result += startPosi + ",";
                }
                else
                {
                    result += startPosi;
                }
            }

            // Predecessors are linked only by NextPosi and the same routerType; a hop's ChildPosi
            // is not used to walk backward.
            foreach (var item in allRouters.Where(x => x.NextPosi == startPosi&&x.InOutType==routerType).ToList())
            {
                var prevRouters = GetPreviousRoutes(item.StartPosi, allRouters, routerType);
                if (!string.IsNullOrEmpty(prevRouters))
                {
                    // Either branch leaves result ending in a comma, which GetAllWholeRouters
                    // trims off.
                    if (result.EndsWith(","))
                    {
                        result += prevRouters;
                    }
                    else
                    {
                        result += prevRouters + ",";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 添加路由路径
        /// </summary>
        /// <param name="routersAddDTOs"></param>
        /// <param name="routerType">1.入库；2.出库</param>
        /// <returns></returns>
        public WebResponseContent AddRouters(List<RoutersAddDTO> routersAddDTOs, int routerType)
        {
            WebResponseContent responseContent = new WebResponseContent();

            try
            {
                //判断子位置编号不为空的数据的子位置编号未重复
                if (routersAddDTOs.GroupBy(x => x.ChildPositionCode).Where(x => !string.IsNullOrEmpty(x.Key)).Select(x => x.Count()).Any(x => x > 1))
                {
                    return responseContent = WebResponseContent.Instance.Error("子位置编号重复");
                }

                //判断根位置编号未重复
                if (routersAddDTOs.GroupBy(x => x.PositionCode).Select(x => x.Count()).Any(x => x > 1))
                {
                    // Unlike the child-code check, empty position codes are grouped too, so two
                    // blank positions are rejected.
                    return responseContent = WebResponseContent.Instance.Error("根位置编号重复");
                }

                //查询设备及其子设备所有子编号列表
                List<dynamic> deviceChildCodes = _deviceInfoRepository.QueryTabs<Dt_DeviceInfo, Dt_DeviceProtocol, object>((a, b) => new object[]
                {
                    JoinType.Inner, a.Id==b.DeviceId
                }, (a, b) => new
                {
                    DeviceChildCode = b.DeviceChildCode,
                    DeviceCode = a.DeviceCode
                }, (a, b) => true, x => true).Distinct().ToList();

                //待入库的路由数据集
                var routers = new List<Dt_Router>();

                #region 先将路由录制成一个个起点到终点的快捷路由

                // N positions yield N-1 hops, each from position i to i+1 with NextPosi and
                // ChildPosi both set to the next PositionCode. The next position's device is found
                // by matching its PositionCode or ChildPositionCode to a protocol child code; no
                // match makes the dynamic DeviceCode read throw, which the catch reports. SRM
                // column, layer and row come from position i if non-empty, else from i+1, and are
                // null when not an integer: "" then "12" gives 12, "5" gives 5, "x" gives null.
                for (int i = 0; i < routersAddDTOs.Count - 1; i++)
                {
                    //查询下一个位置对应的子位置编号所属的设备编号
                    dynamic nextDevice = deviceChildCodes.FirstOrDefault(x => x.DeviceChildCode == routersAddDTOs[i + 1].PositionCode || x.DeviceChildCode == routersAddDTOs[i + 1].ChildPositionCode);

                    //创建路由录制
                    var router = new Dt_Router
                    {
                        ChildPosiDeviceCode = nextDevice.DeviceCode,
                        ChildPosi = routersAddDTOs[i + 1].PositionCode,
                        Depth = 1,
                        InOutType = routerType,
                        NextPosi = routersAddDTOs[i + 1].PositionCode,
                        SrmColumn = string.IsNullOrEmpty(routersAddDTOs[i].SCColumn) ? (int.TryParse(routersAddDTOs[i + 1].SCColumn, out int outcolumn) ? outcolumn : null) : (int.TryParse(routersAddDTOs[i].SCColumn, out int incolumn) ? incolumn : null),
                        SrmLayer = string.IsNullOrEmpty(routersAddDTOs[i].SCLayer) ? (int.TryParse(routersAddDTOs[i + 1].SCLayer, out int outlayer) ? outlayer : null) : (int.TryParse(routersAddDTOs[i].SCLayer, out int inlayer) ? inlayer : null),
                        SrmRow = string.IsNullOrEmpty(routersAddDTOs[i].SCRow) ? (int.TryParse(routersAddDTOs[i + 1].SCRow, out int outrow) ? outrow : null) : (int.TryParse(routersAddDTOs[i].SCRow, out int inrow) ? inrow : null),
                        StartPosi = routersAddDTOs[i].PositionCode,
                        IsEnd = false,
                    };

                    //最后一个为终点,出库类型的子位置编号取下一个位置的子位置编号
                    if (i == routersAddDTOs.Count - 2)
                    {
                        // Only the final hop is marked IsEnd; for outbound routes its ChildPosi
                        // becomes the last position's ChildPositionCode, while inbound routes keep
                        // the PositionCode.
                        if (routerType == RouterInOutType.Out.ObjToInt())
                        {
                            router.ChildPosi = routersAddDTOs[i + 1].ChildPositionCode;
                        }
                        router.IsEnd = true;
                    }

                    //添加至待入库数据集
                    routers.Add(router);
                }
                #endregion

                //起点与子位置或终点相同则返回错误
                if (routers.Any(x => x.StartPosi == x.ChildPosi))
                {
                    // An outbound final hop can fail this check when the last position's
                    // ChildPositionCode equals the position before it.
                    return responseContent = WebResponseContent.Instance.Error("输入数据起点位置编号与子位置编号相同");
                }
                if (routers.Any(x => x.StartPosi == x.NextPosi))
                {
                    return responseContent = WebResponseContent.Instance.Error("输入数据起点位置编号与终点位置编号相同");
                }

                #region 舍弃重复录制的路由

                //遍历同类型的已有路由
                base.BaseDal.QueryData(x => x.InOutType == routerType).ForEach(x =>
                {
                    //过滤掉与数据库中NextPosi重复的路由录制
                    Dt_Router nextrouter = routers.FirstOrDefault(v => v.StartPosi == x.StartPosi && v.NextPosi == x.NextPosi);
                    // Position codes are unique in the input, so at most one new hop starts at any
                    // StartPosi and FirstOrDefault finds the only candidate; a hop is dropped when
                    // an existing route of the same type shares its start and either its next or
                    // its child position.
                    if (nextrouter != null)
                    {
                        routers.Remove(nextrouter);
                    }

                    //过滤掉与数据库中ChildPosi重复的路由录制
                    Dt_Router childrouter = routers.FirstOrDefault(v => v.StartPosi == x.StartPosi && v.ChildPosi == x.ChildPosi);
                    if (childrouter != null)
                    {
                        routers.Remove(childrouter);
                    }
                }); 
                #endregion

                //入库
                base.BaseDal.AddData(routers);
                // Only hops not already stored are inserted; if all were duplicates, the list
                // passed is empty.
                responseContent = WebResponseContent.Instance.OK();
            }
            catch (Exception ex)
            {
                // Failures from the device query, a missing device match or the insert come back
                // as the error message instead of being thrown.
                responseContent = WebResponseContent.Instance.Error(ex.Message);
            }

            return responseContent;
        }
    }
}
