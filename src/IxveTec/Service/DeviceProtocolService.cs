/*
 * Imports device protocol rows from an uploaded Excel file. GetImportData saves the first upload
 * to disk under the program's base directory, then parses it into Dt_DeviceProtocol with the
 * Magicodes ExcelImporter. It returns either the template errors or the parsed rows inside a
 * WebResponseContent. The rows are not saved to the database here. Every failure, including file
 * and parse exceptions, comes back as an error response rather than an exception.
 */
using IxveTec.Models;
using IxveTec.Repository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DORDEBEXWCS_Core.BaseProvider;
using DORDEBEXWCS_Core.BaseRepository;
using DORDEBEXWCS_Core.BaseServices;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.Helper;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;

namespace IxveTec.Service
{
    public class DeviceProtocolService : ServiceBase<Dt_DeviceProtocol, IDeviceProtocolRepository>, IDeviceProtocolService, IDependency
    {
        readonly IUnitOfWorkManage _unitOfWorkManage;
        public DeviceProtocolService(IDeviceProtocolRepository BaseDal, IUnitOfWorkManage unitOfWorkManage) : base(BaseDal)
        {
            _unitOfWorkManage = unitOfWorkManage;
        }

        public WebResponseContent GetImportData(List<IFormFile> fileInput)
        {
            try
            {
                // A null or empty upload list gives Status false with a prompt to choose a file.
                if (fileInput == null || fileInput.Count == 0)
                {
                    return new WebResponseContent()
                    {
                        Status = false,
                        Message = "请选择上传的文件"
                    };
                }
                // Only the first file is imported; any further uploads are ignored.
                var fileData= fileInput.First();
                string filePath = AppDomain.CurrentDomain.BaseDirectory;//获取当前程序跟目录
                // Files go into a per-day folder, then a subfolder named after the entity type.
                filePath = filePath + $"ExcelImprot/{DateTime.Now.ToString("yyyMMdd")}/{typeof(Dt_DeviceProtocol).Name}/";//设置子集目录

                if (!Directory.Exists(filePath))//目录是否存在；不存在的话，新建一个目录
                {
                       Directory.CreateDirectory(filePath);
                }
                //获取文件名
                var strFileName = $"{Guid.NewGuid()}_{Path.GetFileName(fileData.FileName)}";

                filePath = filePath + strFileName;

                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fileData.CopyTo(fs);

                }
                var importer = new ExcelImporter();
                // Blocks on the asynchronous import by reading .Result.
                var importResult = importer.Import<Dt_DeviceProtocol>(filePath).Result;//导入设备协议
                if (importResult.HasError)
                {
                    // Template errors are serialized into the error message, so the caller sees
                    // every column problem at once.
                    return  WebResponseContent.Instance.Error(UtilConvert.Serialize(importResult.TemplateErrors));
                }
                return WebResponseContent.Instance.OK(null,importResult.Data);
            }
            catch (Exception ex)
            {
                // Any exception, whether from disk or from parsing, is turned into an error
                // response carrying its message.
                return WebResponseContent.Instance.Error(ex.Message);
            }
        }

        public override WebResponseContent AddData(SaveModel saveModel)
        {
            return base.AddData(saveModel);
        }
    }
}
