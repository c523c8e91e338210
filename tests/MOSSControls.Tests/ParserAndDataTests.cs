/*
 * Tests cover the ULS log parser and the small data types used by the controls. One test writes
 * tab-separated logs to temp files and checks that continuation lines are joined. It also checks
 * the sorted process, level and event-id lists. Other tests cover the error for a path that is not
 * a log, FolderData's comparer, and ExecutionData's duration text under the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using static MOSSControls.WrapperClasses;

namespace MOSSControls.Tests
{
    public class ParserAndDataTests
    {
        static string WriteLog(params string[] lines)
        {
            // Each call creates its own temp file, so the two logs in a test never overwrite each
            // other.
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ParseFilesJoinsContinuationLinesAndListsProcesses()
        {
            const string header = "Timestamp\tProcess\tTID\tArea\tCategory\tEventID\tLevel\tMessage\tCorrelation";
            string first = WriteLog(header,
                "12/01/2026 10:00:00.00 \tw3wp.exe [0x1A2B]\t0x0001\tSharePoint Foundation\tGeneral\tabc1\tMedium\tStart of a long message...\t",
                "12/01/2026 10:00:00.00*\tw3wp.exe [0x1A2B]\t0x0001\tSharePoint Foundation\tGeneral\tabc1\tMedium\t...and its end\t");
            string second = WriteLog(header,
                "12/01/2026 10:00:01.00 \tOWSTIMER.EXE (0x0010)\t0x0002\tSearch\tCrawler\txyz9\tHigh\tCrawl started\t");

            ULSParser.ULSData data = ULSParser.ParseFiles(new[] { first, second });

            // Three data lines give two entries, because the continuation merges into the first.
            Assert.Equal(2, data.Entries.Rows.Count);
            Assert.Equal("Start of a long messageand its end", data.Entries.Rows[0]["Message"]);
            // Each list begins with an empty entry, followed by distinct values in sorted order.
            // The bracketed hex id 0x1A2B (1·4096 + 10·256 + 2·16 + 11) appears as decimal 6699,
            // while the parenthesised OWSTIMER id stays as written.
            Assert.Equal(new List<string> { "", "OWSTIMER.EXE (0x0010)", "w3wp.exe [0x1A2B] (ID: 6699" }, data.Processes);
            Assert.Equal(new List<string> { "", "High", "Medium" }, data.Levels);
            Assert.Equal(new List<string> { "", "abc1", "xyz9" }, data.EventIds);
        }

        [Fact]
        public void ParseFilesNamesTheFileThatIsNotALog()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The exception must name the path of the missing file.
            Exception e = Assert.Throws<Exception>(() => ULSParser.ParseFiles(new[] { missing }));
            Assert.Contains(missing, e.Message);
        }

        [Fact]
        public void FolderDataComparerOrdersByNameWithNullsFirst()
        {
            var folders = new List<FolderData>
            {
                new FolderData("Reports", "Shared/Reports", Guid.Empty, 2),
                null,
                new FolderData("Archive", "Shared/Archive", Guid.Empty, 1),
            };
            // The comparer places null before any instance and orders the rest by Name, so Archive
            // precedes Reports.
            folders.Sort(new FolderData.FolderDataComparer());
            Assert.Null(folders[0]);
            Assert.Equal("Archive", folders[1].Name);
            Assert.Equal("Reports", folders[2].Name);
        }

        [Theory]
        [InlineData(900, "15.00m")]
        [InlineData(90, "90.00s")]
        [InlineData(0.25, "250.00ms")]
        public void DurationStringPicksTheUnit(double seconds, string expected)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // Under the invariant culture the separator is ".", so the expected texts match on any
            // machine. The finally block restores the thread's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                DateTime start = new DateTime(2026, 12, 1, 10, 0, 0);
                // 900 s gives "15.00m". 90 s stays in seconds as "90.00s". 0.25 s becomes
                // "250.00ms".
                Assert.Equal(expected, new ExecutionData(start, start.AddSeconds(seconds)).DurationString);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
