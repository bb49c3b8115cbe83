/*
 * Tests the protocol service's Excel import. A two-row sheet is built in memory with MiniExcel
 * under the given headers and handed in as an uploaded file. The result must map the Chinese
 * column titles onto Dt_DeviceProtocol fields and keep a copy of the upload. It must fail when a
 * column or the file list is missing.
 */
using IxveTec.Models;
using IxveTec.Service;
using Microsoft.AspNetCore.Http;
using MiniExcelLibs;
using Xunit;

namespace IxveTec.Tests
{
    [Collection("Program")]
    public class ImportTests
    {
        private readonly ProgramFixture _fixture;

        public ImportTests(ProgramFixture fixture)
        {
            _fixture = fixture;
        }

        private static List<IFormFile> Upload(IEnumerable<string> headers)
        {
            // Values are paired with headers by position through Zip. When a header is left out,
            // each row's last value is dropped and the values after the gap shift one column.
            var rows = new[] { new object[] { "L1", "DB1", 10, "int", 1, "Speed", "Read", "速度", null }, new object[] { "L2", "DB2", 0.1, "bool", 1, "Run", "Write", "运行", "备注" } }
                .Select(row => headers.Zip(row).ToDictionary(x => x.First, x => x.Second)).ToList();
            var stream = new MemoryStream();
            stream.SaveAs(rows);
            // Offset 0 and the full stream length make the whole workbook the uploaded file.
            return new List<IFormFile> { new FormFile(stream, 0, stream.Length, "file", "设备协议.xlsx") };
        }

        [Fact]
        public void GetImportData_ReadsTheSheetIntoProtocols_AndKeepsTheFile()
        {
            var headers = new[] { "设备子编号", "协议数据块", "偏移量", "数据类型", "数据长度", "参数名称", "参数类型", "参数说明", "备注" };
            var result = _fixture.Get<IDeviceProtocolService>().GetImportData(Upload(headers));
            Assert.True(result.Status);
            var data = ((ICollection<Dt_DeviceProtocol>)result.Data).ToList();
            Assert.Equal(("L1", "DB1", 10m, "int", 1, "Speed", "Read", "速度", null), (data[0].DeviceChildCode, data[0].DeviceProDataBlock, data[0].DeviceProOffset, data[0].DeviceProDataType, data[0].DeviceProDataLength, data[0].DeviceProParamName, data[0].DeviceProParamType, data[0].DeviceProParamDes, data[0].DeviceProRemark));
            Assert.Equal((0.1m, "备注"), (data[1].DeviceProOffset, data[1].DeviceProRemark));
            // The copy is expected under ExcelImprot, then the day's date formatted as yyyMMdd
            // (the year in full), then the entity name, with a file name ending in _设备协议.xlsx.
            string folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelImprot", DateTime.Now.ToString("yyyMMdd"), "Dt_DeviceProtocol");
            Assert.Contains(Directory.GetFiles(folder), x => x.EndsWith("_设备协议.xlsx"));

            var missing = _fixture.Get<IDeviceProtocolService>().GetImportData(Upload(headers.Where(x => x != "参数类型")));
            Assert.False(missing.Status);
            Assert.Contains("参数类型", missing.Message);
            // A null file list gives this message instead of an exception.
            Assert.Equal("请选择上传的文件", _fixture.Get<IDeviceProtocolService>().GetImportData(null).Message);
        }
    }
}
