/*
 * Router service contract over Dt_Router. It covers route lookups between a start and end
 * position, optionally filtered by route type. It also lists a device's positions and all whole
 * paths, and adds routes in bulk under one router type.
 */
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using ELLAVIA.BasicInfo;
using IxveTec.Models;

namespace IxveTec.Service
{
    public interface IRouterService : IService<Dt_Router>
    {
        /// <summary>
        /// 查询路由表
        /// </summary>
        List<Dt_Router> QueryNextRoutes(string startPosi, string endPosi);

        /// <summary>
        /// 按路由类型查询路由表
        /// </summary>
        List<Dt_Router> QueryNextRoutes(string startPosi, string endPosi, int routeType);

        /// <summary>
        /// 查询设备所有位置编号(入库+出库)
        /// </summary>
        List<string> QueryAllPositions(string deviceCode);

        /// <summary>
        /// 获取所有路由路径
        /// </summary>
        List<object> GetAllWholeRouters();

        /// <summary>
        /// 添加路由路径
        /// </summary>
        WebResponseContent AddRouters(List<RoutersAddDTO> routersAddDTOs, int routerType);
    }
}
