/*
 * Runs the phone program as a separate dotnet process, writes one command per line to its standard
 * input and collects everything it prints; DocumentTests uses these helpers too. Running twice on
 * the same home is how the tests check what the app saved. In the output, each "> " starts the
 * screen that follows one command, with the start screen before the first; Last picks the final
 * screen between "----" lines. The tests then look for screen headings, alert texts and the ids
 * the phone prints in brackets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    // What the app does, driven through the stand-in phone's commands, each on a fresh phone
    // (its own XDG_DATA_HOME and TMPDIR).
    public class PhoneTests
    {
        public static string NewHome()
        {
            // A new GUID for each home keeps tests that run in parallel from sharing files.
            var home = Path.Combine(Path.GetTempPath(), "maphone", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "data"));
            Directory.CreateDirectory(Path.Combine(home, "tmp"));
            return home;
        }

        // runs the phone on the commands; an Action among them runs once the phone has done the commands before it
        public static string Run(string home, bool ios, params object[] steps)
        {
            // The phone is the assembly holding Device.Phone, started through dotnet; the --ios
            // flag is added for iPhone runs.
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(Device.Phone).Assembly.Location}\"" + (ios ? " --ios" : ""))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // These variables are how data.txt and the generated documents end up under home/data
            // and home/tmp, where the tests read them.
            start.Environment["XDG_DATA_HOME"] = Path.Combine(home, "data");
            start.Environment["TMPDIR"] = Path.Combine(home, "tmp");
            using var phone = Process.Start(start);
            var output = new System.Text.StringBuilder();
            foreach (var step in steps)
            {
                // To run the Action at the right moment, "look" is sent and the output is read up
                // to its echo "> look", so every earlier command has been handled. The lines read
                // are kept, and only that echo is dropped.
                if (step is Action action)
                {
                    phone.StandardInput.WriteLine("look");
                    phone.StandardInput.Flush();
                    string line;
                    while ((line = phone.StandardOutput.ReadLine()) != "> look") output.AppendLine(line);
                    action();
                    continue;
                }
                phone.StandardInput.WriteLine(step);
            }
            // Closing standard input ends the command list; reading to the end before WaitForExit
            // keeps a full output pipe from blocking the process.
            phone.StandardInput.Close();
            output.Append(phone.StandardOutput.ReadToEnd());
            // The run must end within 120 s and with exit code 0.
            Assert.True(phone.WaitForExit(120000));
            Assert.Equal(0, phone.ExitCode);
            return output.ToString();
        }

        /// <summary>
        /// Uses a fresh home and the Android host.
        /// </summary>
        public static string Run(params object[] steps) => Run(NewHome(), false, steps);

        // the screen printed last
        public static string Last(string output)
        {
            // Parts that start with ">" are command echoes and are skipped, so the last part left
            // is the final screen.
            var screens = output.Split("----\n", StringSplitOptions.RemoveEmptyEntries).Where(s => !s.StartsWith(">")).ToList();
            return screens.Last();
        }

        [Fact]
        public void StartShowsTheListAndTheMenuOpensAbout()
        {
            var output = Run("menu", "tap 关于道业惑", "wait == 晨星 ==", "tap 了解更多", "menu", "tap 口算生成", "wait 添加题型");
            var screens = output.Split("> ");
            // screens[0] is what the phone shows before any command, and screens[1] is the opened
            // menu.
            Assert.Contains("== 晨星口算生成 ==\n[添加题型] (addbtn)\n[生成]\n[选项]", screens[0]);
            Assert.Contains("- 口算生成\n- 关于道业惑", screens[1]);
            Assert.Contains("== 晨星 ==\n[了解更多]", screens[3]);
            // Following the link is printed as an "open:" line.
            Assert.Contains("open: https://www.chenxing.example/?ma", screens[4]);
            Assert.Contains("== 晨星口算生成 ==", Last(output));
        }

        [Fact]
        public void GenerateWithNoQuestionTypesAlerts()
        {
            var output = Run("tap 生成", "tap 好的", "tap 添加题型", "back");
            var screens = output.Split("> ");
            // screens[1] follows the generate tap, made while the list is still empty.
            Assert.Contains("alert: 星禾\n请先添加要生成的题型\n[好的]", screens[1]);
            Assert.Contains("[加法]\n[减法]\n[乘法]\n[除法]\n[混合运算(含连加等)]", screens[3]);
            Assert.Contains("== 晨星口算生成 ==", Last(output));
        }

        /// <summary>
        /// Adds one type of each kind. The ids after "set" and "tap" name editor fields; tapping
        /// tcAddent or tcAddor opens an operand range page, so the first 保存 returns to the editor
        /// and the next one saves the type.
        /// </summary>
        static readonly string[] AddOneOfEach =
        {
            "tap 添加题型", "tap 加法", "set ecReqNum 12", "tap tcAddent", "set ecMin 10", "set ecMax 90", "set ecTailZero 1", "tap 保存",
            "set scCarry on", "set eccarry 1", "tap 保存",
            "tap 添加题型", "tap 减法", "set ecReqNum 8", "set scCarry on", "tap 保存",
            "tap 添加题型", "tap 乘法", "set ecReqNum 6", "tap tcAddor", "set ecMax 5", "tap 保存", "tap 保存",
            "tap 添加题型", "tap 除法", "set scCarry on", "tap 保存",
            "tap 添加题型", "tap 混合运算(含连加等)", "set scsmul on", "set ecOperatorMax 3", "tap 保存",
        };

        /// <summary>
        /// Each row is "Text | Description". Values that were not set keep their defaults, such as
        /// 10 division questions and 5 mixed questions.
        /// </summary>
        const string OneOfEachRows =
            "- 加法(12道题) | 被加数：10~90，加数：0~9，和：0~9，1次进位\n" +
            "- 减法(8道题) | 被减数：0~9，减数：0~9，差：0~9，1次借位\n" +
            "- 乘法(6道题) | 被乘数：0~9，乘数：0~5，积：0~81，不限制进位\n" +
            "- 除法(10道题) | 被除数：1~89，除数：1~9，商：0~9，允许余数\n" +
            "- 混合运算(5道题) | 允许+,-,×,运算符数目:2~3\n";

        [Fact]
        public void AddedQuestionTypesAreListedAndSurviveARestart()
        {
            var home = NewHome();
            Assert.Contains(OneOfEachRows, Last(Run(home, false, AddOneOfEach)));
            // The second run has no commands and reuses the home, so the rows must come back from
            // the saved data.
            Assert.Contains(OneOfEachRows, Run(home, false));
        }

        [Theory]
        [InlineData("加法", "ecSumMin", "ecSumMax", "和取值范围不正确")]
        [InlineData("减法", "ecSumMin", "ecSumMax", "差取值范围不正确")]
        [InlineData("乘法", "ecSumMin", "ecSumMax", "积取值范围不正确")]
        [InlineData("除法", "ecSumMin", "ecSumMax", "商取值范围不正确")]
        [InlineData("混合运算(含连加等)", "ecOperatorMin", "ecOperatorMax", "运算符数目取值范围不正确")]
        public void EditorsRefuseAWrongRangeOrAnEmptyFieldAndCancelAddsNothing(string kind, string min, string max, string alert)
        {
            // Per editor, a minimum of 9 above a maximum of 1 is refused with the kind's own
            // alert; after 好的 an empty ecReqNum gets the generic alert, and 取消 leaves without
            // adding a row.
            var output = Run("tap 添加题型", $"tap {kind}", $"set {min} 9", $"set {max} 1", "tap 保存", "tap 好的",
                $"set {min} 0", "set ecReqNum", "tap 保存", "tap 好的", "tap 取消");
            var screens = output.Split("> ");
            Assert.Contains($"\n{alert}\n[好的]", screens[5]);
            // After the alert is dismissed, the editor still shows the entered 9.
            Assert.Contains(" [9] (" + min, screens[6]);
            Assert.Contains("\n参数不正确\n[好的]", screens[9]);
            Assert.DoesNotContain("\n- ", Last(output));
        }

        [Fact]
        public void CompoundEditorRefusesMoreOperatorsThanAllowedOnce()
        {
            var output = Run("tap 添加题型", "tap 混合运算(含连加等)", "set scOneOperatorOnlyOnce on", "set ecOperatorMax 3", "tap 保存");
            // By default only + and - are enabled, so with each operator used once at most 2
            // operators fit and a maximum of 3 is refused.
            Assert.Contains("当前仅有2个运算符可供使用，而设定的运算符数目最大可以达到3", Last(output));
        }

        [Fact]
        public void RangePageRefusesWrongValuesAndShowsTheNewRange()
        {
            var output = Run("tap 添加题型", "tap 加法", "tap tcAddor", "set ecMin 5", "set ecMax 2", "tap 保存", "tap 好的",
                "set ecMax 500", "set ecTailZero 11", "tap 保存", "tap 好的", "set ecTailZero 4", "tap 保存", "tap 好的",
                "set ecTailZero 2", "tap 保存");
            var screens = output.Split("> ");
            // screens[3] follows tapping tcAddor, which opens the range page for the addor.
            Assert.Contains("== 加数 ==", screens[3]);
            Assert.Contains("\n取值范围不正确\n", screens[6]);
            Assert.Contains("\n末尾需为0的位数过大\n", screens[10]);
            Assert.Contains("\n参数不正确\n", screens[13]);
            // The range saves once TailZero is 2; the new range then shows in the editor field.
            Assert.Contains("加数(点击可修改): 从5到500，后2位为0 (tcAddor)", Last(output));
        }

        [Fact]
        public void EditingARowChangesItAndTheSavedData()
        {
            var home = NewHome();
            // Tapping a row opens its editor with the saved values; the first 保存 closes the range
            // page and the next one saves the type.
            var output = Run(home, false, "tap 添加题型", "tap 加法", "tap 保存", "tap 加法(10道题)", "tap tcAddor", "set ecMax 20",
                "tap 保存", "set ecReqNum 30", "tap 保存");
            Assert.Contains("- 加法(30道题) | 被加数：0~9，加数：0~20，和：0~9\n", Last(output));
            Assert.Contains("- 加法(30道题) | 被加数：0~9，加数：0~20，和：0~9\n", Run(home, false));
        }

        [Fact]
        public void CompoundEditorShowsTheSavedCarryAndBorrowCounts()
        {
            var output = Run("tap 添加题型", "tap 混合运算(含连加等)", "set scCarryadd on", "set eccarryadd 0",
                "set scMinborrow on", "set ecMinborrow 2", "tap 保存", "tap 混合运算(5道题)");
            // Reopening the saved row shows the counts it was saved with, including a carry count
            // of 0.
            Assert.Contains("进位次数： [0] (eccarryadd)", Last(output));
            Assert.Contains("借位次数： [2] (ecMinborrow)", Last(output));
        }

        [Fact]
        public void DeletingARowRemovesItFromTheSavedData()
        {
            var home = NewHome();
            // "hold" long-presses the named row and picks 删除 from its actions.
            var output = Run(home, false, "tap 添加题型", "tap 加法", "tap 保存", "tap 添加题型", "tap 减法", "tap 保存", "hold 加法(10道题) 删除");
            Assert.DoesNotContain("- 加法", Last(output));
            Assert.Contains("- 减法", Last(output));
            Assert.DoesNotContain("- 加法", Run(home, false));
        }

        [Fact]
        public void RefreshReloadsTheSavedData()
        {
            var other = NewHome();
            // A second home supplies a data.txt that holds only a division type.
            Run(other, false, "tap 添加题型", "tap 除法", "tap 保存");
            var home = NewHome();
            // The Action replaces the saved file while the app is running; after "refresh" the
            // list shows the copied division instead of the subtraction saved in this run.
            var output = Run(home, false, "tap 添加题型", "tap 减法", "tap 保存",
                (Action)(() => File.Copy(Path.Combine(other, "data", "data.txt"), Path.Combine(home, "data", "data.txt"), true)), "refresh");
            Assert.Contains("- 减法", output);
            Assert.Contains("- 除法", Last(output));
            Assert.DoesNotContain("- 减法", Last(output));
        }
    }
}
