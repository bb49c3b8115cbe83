/*
 * Returns a file's full text. A missing path returns that fixed message text in place of the
 * content instead of throwing.
 */
using System.Text;

namespace DORDEBEXWCS_Core.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// 读取文件内容，文件不存在时返回"不存在相应的目录"
        /// </summary>
        public static string ReadFile(string path, Encoding encode)
        {
            if (!File.Exists(path))
            {
                return "不存在相应的目录";
            }
            return File.ReadAllText(path, encode);
        }
    }
}
