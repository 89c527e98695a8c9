using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renvevo.Client.Common;
using Renvevo.SysOper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renvevo.Tests
{
    /// <summary>
    /// The client's state is static: one working folder for the run (main.db, the files, the logs), tests one at a time,
    /// each starting as a user who has not signed in. The stand-in server listens on a free loopback port.
    /// </summary>
    public abstract class ClientTest
    {
        /// <summary>
        /// Runs once per run, before any test. The current directory is switched first because the
        /// client opens relative paths such as main.db.
        /// </summary>
        static ClientTest()
        {
            string folder = Path.Combine(Path.GetTempPath(), "renvevo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(folder, true);
            WebApplication server = RenvevoStandIn.Build("http://127.0.0.1:0");
            server.Start();
            // Port 0 is replaced by the port actually bound only after Start, so the address is
            // read back from Urls here.
            Environment.SetEnvironmentVariable("RENVEVO_BASE_URL", server.Urls.First());
            // Called after the directory switch, so main.db is created in the temporary folder.
            DbMigrator.InitMainDb();
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts signed out and therefore
        /// on the main database.
        /// </summary>
        protected ClientTest()
        {
            GlobalConfig.IsLogin = false;
            GlobalConfig.Setting.CurrentUser = null;
        }

        /// <summary>
        /// A voucher number not used before in this run, starting with the digit that gives its type.
        /// </summary>
        protected static string NewNo(string first)
        {
            // Gives the digit followed by 16 random digits, 17 characters in all. Uniqueness rests
            // on chance alone.
            return first + Random.Shared.NextInt64(1000000000000000, 9999999999999999);
        }

        /// <summary>
        /// A voucher as the server's recognition answers it, with one item for each in/out date.
        /// </summary>
        protected static JObject Voucher(string no, string payer, string totalAmt = "¥1,200.50", string issueDate = "2024-03-10", params string[] inOutDates)
        {
            return JObject.FromObject(new
            {
                No = no,
                TaxNo = "91310115MA1K4LXX01",
                TaxPayer = payer,
                IssueDate = issueDate,
                TaxOffice = "国家税务总局上海市浦东新区税务局",
                TotalAmt = totalAmt,
                UTotalAmt = "人民币壹仟贰佰元伍角（大写）",
                Remark = "主管税务所：国家税务总局上海市浦东新区税务局第一税务所",
                Items = inOutDates.Select(o => new { SrcVoucherNo = "332016240300012345", TaxType = "增值税", ItemName = "销售服务", Period = "2024-02-01至2024-02-29", InOutDate = o, Amount = "1,200.50" })
            });
        }

        /// <summary>
        /// The recognition of vouchers in the shape that Import and SaveTaxPaymentFileData parse.
        /// </summary>
        protected static string OcrData(string traceId, params JObject[] vouchers)
        {
            return JsonConvert.SerializeObject(new { Data = new { TraceId = traceId, Code = "200", Message = "识别成功", Success = true, Data = new JArray(vouchers) } });
        }

        /// <summary>
        /// A voucher file as the client sends it (.pdf); the stand-in server recognizes the vouchers written in it as JSON.
        /// </summary>
        protected static string WriteFile(string content)
        {
            string file = Path.GetFullPath(Path.Combine("input", Guid.NewGuid().ToString("N") + ".pdf"));
            Directory.CreateDirectory("input");
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// What the console shows while the action runs, until the expected text appears (ten seconds at most).
        /// </summary>
        protected static string ConsoleOf(Action action, string expected)
        {
            StringWriter writer = new StringWriter();
            TextWriter original = Console.Out;
            Console.SetOut(writer);
            try
            {
                action();
                // Polls at most 100 times, 100 ms apart, which is 10 s. What was written is
                // returned even if the text never appears, so the caller's assertion shows it.
                for (int i = 0; i < 100 && !Read().Contains(expected); i++)
                    Thread.Sleep(100);
                return Read();
            }
            finally
            {
                Console.SetOut(original);
            }

            string Read()
            {
                // Console.SetOut wraps the writer in a synchronized writer that locks on itself.
                // Taking the same lock keeps writes from other threads out while the text is read.
                lock (Console.Out)
                    return writer.ToString();
            }
        }
    }
}
