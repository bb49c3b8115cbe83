// Magicodes.IE 的替代实现（stubs/）：只含本项目调用的成员，.xlsx 的读取交给 MiniExcel。
using System.Globalization;
using System.Reflection;
using Magicodes.ExporterAndImporter.Core;
using MiniExcelLibs;

namespace Magicodes.ExporterAndImporter.Core
{
    /// <summary>
    /// 导入列头：Name 为 Excel 中的列名
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ImporterHeaderAttribute : Attribute
    {
        public string Name { get; set; }

        public bool IsIgnore { get; set; }
    }

    /// <summary>
    /// 导出列头
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExporterHeaderAttribute : Attribute
    {
        public string DisplayName { get; set; }

        public bool IsIgnore { get; set; }
    }
}

namespace Magicodes.ExporterAndImporter.Excel
{
    /// <summary>
    /// 模板错误
    /// </summary>
    public class TemplateErrorInfo
    {
        public string RequireColumnName { get; set; }

        public string Message { get; set; }
    }

    public class ImportResult<T>
    {
        public ICollection<T> Data { get; set; } = new List<T>();

        public IList<TemplateErrorInfo> TemplateErrors { get; set; } = new List<TemplateErrorInfo>();

        /// <summary>
        /// Only template errors count here; in Magicodes.IE, HasError is also true when the result
        /// holds row errors or an exception.
        /// </summary>
        public bool HasError => TemplateErrors.Count > 0;
    }

    public class ExcelImporter
    {
        /// <summary>
        /// 导入第一个工作表：表头行按 ImporterHeader.Name 对应属性，缺少的列头为模板错误
        /// </summary>
        public Task<ImportResult<T>> Import<T>(string filePath) where T : class, new()
        {
            var result = new ImportResult<T>();
            var headers = MiniExcel.GetColumns(filePath, true);
            var properties = typeof(T).GetProperties()
                .Select(x => (Property: x, Header: x.GetCustomAttribute<ImporterHeaderAttribute>()))
                .Where(x => x.Header != null && !x.Header.IsIgnore).ToList();
            foreach (var (_, header) in properties.Where(x => !headers.Contains(x.Header.Name)))
            {
                result.TemplateErrors.Add(new TemplateErrorInfo { RequireColumnName = header.Name, Message = $"模板中缺少列头【{header.Name}】" });
            }
            if (result.HasError)
            {
                return Task.FromResult(result);
            }
            foreach (IDictionary<string, object> row in MiniExcel.Query(filePath, true))
            {
                T item = new T();
                foreach (var (property, header) in properties.Where(x => row[x.Header.Name] != null))
                {
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    // A value that Convert.ChangeType cannot convert throws out of Import here,
                    // whereas Magicodes.IE catches import failures and records them in the result.
                    property.SetValue(item, Convert.ChangeType(row[header.Name], type, CultureInfo.InvariantCulture));
                }
                result.Data.Add(item);
            }
            return Task.FromResult(result);
        }
    }
}
