/*
 * Creates the database tables for the entity classes in IxveTec.Models and fills new tables from
 * JSON seed files. It loads IxveTec.dll, selects classes marked with SugarTable, and creates each
 * table that does not exist yet. It then reads a JSON array of rows for that table, keeps only the
 * mapped, non-ignored columns, stamps CreateDate, and inserts the rows. Existing tables are
 * skipped entirely, so their data is never reseeded.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DORDEBEXWCS_Core.Helper;
using DORDEBEXWCS_Core.Seed;

namespace IxveTec.Seed
{
    public class QuartzJobCreateDataTabel
    {
        /// <summary>
        /// Path template formatted with the entity type name, e.g. Dt_Router maps to
        /// &lt;webroot&gt;/DORDEBEXWCS_DB.DBSeed.Json/Dt_Router.json once combined with the web
        /// root below.
        /// </summary>
        private static string SeedDataFolder = "DORDEBEXWCS_DB.DBSeed.Json/{0}.json";

        public static async Task SeedAsync(DBContext dbContext, string WebRootPath)
        {
            try
            {
                Console.WriteLine("Create QuartzJob Tables...");
                List<Type> entityTypeList = Directory.GetFiles(AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory, "IxveTec.dll").Select(Assembly.LoadFrom).ToArray()
                               .SelectMany(a => a.DefinedTypes)
                               .Select(type => type.AsType())
                               .Where(x => x.IsClass && x.Namespace == "IxveTec.Models" && x.GetCustomAttribute<SugarTable>() != null)
                               .ToList();

                SeedDataFolder = Path.Combine(WebRootPath, SeedDataFolder);
                entityTypeList.ForEach(t =>
                {
                    // Table names are taken from the class name; only missing tables are created
                    // and seeded, so the seed insert happens once per table.
                    if (!dbContext.Db.DbMaintenance.IsAnyTable(t.Name, false))
                    {
                        Console.WriteLine($"{t.Name}");
                        dbContext.Db.CodeFirst.InitTables(t);

                        string jsonStr = FileHelper.ReadFile(string.Format(SeedDataFolder, t.Name), System.Text.Encoding.UTF8);
                        // FileHelper.ReadFile returns this message when the file is not found;
                        // returning from the lambda skips seeding for this type and continues with
                        // the next one.
                        if (jsonStr == "不存在相应的目录")
                        {
                            return;
                        }
                        List<Dictionary<string, object>> data = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(jsonStr);
                        if (data.Count > 0)
                        {
                            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                            List<string> columnNames = dbContext.Db.DbMaintenance.GetColumnInfosByTableName(t.Name, false).Select(x => x.DbColumnName).ToList();//获取数据表的列名
                            // Only properties whose names match an actual column are used. JSON
                            // keys without a matching property are dropped, and missing keys
                            // become null through GetValueOrDefault.
                            var columnProperties = t.GetProperties().Where(x => columnNames.Contains(x.Name)).ToList();

                            for (var i = 0; i < data.Count; i++)
                            {
                                Dictionary<string, object> item = new Dictionary<string, object>();
                                for (var j = 0; j < columnProperties.Count; j++)
                                {
                                    PropertyInfo info = columnProperties[j];
                                    SugarColumn sugarColumn = info.GetCustomAttribute<SugarColumn>();
                                    // Properties without a SugarColumn attribute are also left out
                                    // of the row, even when a column of that name exists.
                                    if (sugarColumn != null && sugarColumn.IsIgnore == false)
                                    {
                                        item.Add(info.Name, data[i].GetValueOrDefault(info.Name));
                                    }
                                }
                                list.Add(item);
                            }

                            if (list.Count > 0)
                            {
                                for (var i = 0; i < list.Count; i++)
                                {
                                    if (list[i].ContainsKey("CreateDate"))
                                    {
                                        // Any CreateDate supplied in the JSON is overwritten with
                                        // the current time.
                                        list[i]["CreateDate"] = DateTime.Now;
                                    }
                                    else
                                    {
                                        list[i].Add("CreateDate", DateTime.Now);
                                    }
                                }

                                string sqlString = "";
                                if (DBContext.DbType == DbType.SqlServer)
                                {
                                    // On SQL Server, identity insert is switched on around the
                                    // generated INSERT so that explicit Id values from the JSON
                                    // can be written. All three statements are sent as one
                                    // command.
                                    sqlString += $"SET IDENTITY_INSERT {t.Name} ON;";
                                    sqlString += dbContext.Db.Insertable(list).AS(t.Name).ToSqlString();
                                    sqlString += $"SET IDENTITY_INSERT {t.Name} OFF;";
                                    dbContext.Db.Ado.ExecuteCommand(sqlString);
                                }
                                else
                                {
                                    dbContext.Db.Insertable(list).AS(t.Name).ExecuteCommand();
                                }
                                ConsoleHelper.WriteSuccessLine($"Table [{t.Name}] SeedData Added Successfully", ConsoleColor.Green);
                            }
                        }
                    }
                });

                ConsoleHelper.WriteSuccessLine("QuartzJob Tables Created Successfully!", ConsoleColor.Green);
                Console.WriteLine();
            }
            catch (Exception ex)
            {
                // Any failure surfaces as a plain Exception carrying the original message, which
                // the hosted service logs and rethrows.
                throw new Exception($"错误：" + ex.Message);
            }
        }
    }
}
