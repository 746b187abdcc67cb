/*
 * Row types for the exported sheets. Each class's static GetReportHeader returns a list holding a
 * single row: the column titles of its sheet.
 */
using System.Collections.Generic;

namespace EasyTrackerDomainModel.DataAccessLayer.ValueObject
{
    /// <summary>A row of the store sheet (店铺资料); the properties stand in the header's order.</summary>
    public class StoreReportItem
    {
        public string ChainStoreName { get; set; }
        public string StoreCode { get; set; }
        public string Alias { get; set; }
        public string StoreName { get; set; }
        public string Address { get; set; }
        public string LocationDescription { get; set; }
        public string PhoneNumber { get; set; }
        public string ManagerName { get; set; }
        public string FirstLevelManagerName { get; set; }
        public string SecondLevelManagerName { get; set; }
        public string ThirdLevelManagerName { get; set; }

        /// <summary>
        /// Eleven titles for the eleven properties above; adding or moving a property needs the
        /// matching change here.
        /// </summary>
        public static List<string[]> GetReportHeader()
        {
            return new List<string[]> { new[] { "门店系统", "门店编码", "门店组号", "门店", "地址", "GPS点", "电话", "业务经理", "一级经理", "二级经理", "三级经理" } };
        }
    }

    /// <summary>A row of the task sheet (布置任务); the properties stand in the header's order.</summary>
    public class TaskReportItem
    {
        public string EmployeeName { get; set; }
        public string ChainStoreName { get; set; }
        public string StoreName { get; set; }
        public string TaskDescription { get; set; }

        /// <summary>
        /// Four titles for the four properties above, in the same order.
        /// </summary>
        public static List<string[]> GetReportHeader()
        {
            return new List<string[]> { new[] { "员工名称", "门店系统", "门店", "任务" } };
        }
    }

    /// <summary>An employee's figures at one store over a range.</summary>
    public class CheckInReportItemByUser
    {
        /// <summary>
        /// The header below has five titles while the class has nine properties, so not every
        /// property is a column.
        /// </summary>
        public int StoreId { get; set; }
        public string StoreName { get; set; }
        public string ChainStoreName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int PhotoCount { get; set; }
        public int StoreCheckInCount { get; set; }
        public int TaskCheckInCount { get; set; }
        /// <summary>
        /// Null until set; nothing here creates the list.
        /// </summary>
        public List<string> PhotoUrls { get; set; }

        public static List<string[]> GetReportHeader()
        {
            // A new list is built on each call, so a caller can add rows to it without changing
            // later headers.
            return new List<string[]> { new[] { "店铺名称", "所属连锁", "照片数", "踩点数", "任务数" } };
        }
    }
}
