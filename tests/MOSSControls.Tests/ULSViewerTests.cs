/*
 * Tests the log viewer form by writing two tab-separated log files to temp paths, showing the
 * viewer on them and driving its private controls by reflection. Five data lines become four grid
 * rows, because a timestamp ending in '*' continues the previous message. WithViewer runs each
 * body on an STA thread with a shown viewer. Press clicks a button while any box it opens is
 * answered, and the returned caption shows whether a box appeared. The tests then check the grid's
 * row count, the current row and the message detail box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MOSSControls.Tests
{
    public class ULSViewerTests
    {
        /// <summary>
        /// Line joins its nine arguments in this same column order, so every data line's fields
        /// line up with these headings.
        /// </summary>
        const string Header = "Timestamp\tProcess\tTID\tArea\tCategory\tEventID\tLevel\tMessage\tCorrelation";
        /// <summary>
        /// The tests expect the processes list to show the timer name with ' (ID: 16' appended and
        /// the w3wp name as it stands, so these constants are used both to pick list items and to
        /// compare them.
        /// </summary>
        const string W3wp = "w3wp.exe (0x1A2B)", Timer = "OWSTIMER.EXE [0x0010]";

        static string Line(string time, string process, string tid, string area, string cat, string id, string level, string message, string corr)
        {
            // The timestamps passed in end in a space or in '*', and only the '*' lines are merged
            // into the row before them.
            return string.Join("\t", time, process, tid, area, cat, id, level, message, corr);
        }

        // Rows: 0 Start...end (continuation joined), 1 Query failed, 2 Crawl started, 3 Crawl failed.
        static string[] WriteLogs()
        {
            string a = Path.GetTempFileName(), b = Path.GetTempFileName();
            File.WriteAllLines(a, new[] { Header,
                Line("12/01/2026 10:00:00.00 ", W3wp, "0x0001", "SharePoint Foundation", "General", "abc1", "Medium", "Start of a long message...", "c1"),
                Line("12/01/2026 10:00:00.00*", W3wp, "0x0001", "SharePoint Foundation", "General", "abc1", "Medium", "...and its end", "c1"),
                Line("12/01/2026 10:00:02.00 ", W3wp, "0x0002", "Search", "Query", "q1", "High", "Query failed", "c2") });
            // This file's rows follow the first file's, as rows 2 and 3; they share the timer
            // process and thread 0x0003 and differ in level, message and correlation.
            File.WriteAllLines(b, new[] { Header,
                Line("12/01/2026 10:00:03.00 ", Timer, "0x0003", "Search", "Crawler", "xyz9", "High", "Crawl started", "c2"),
                Line("12/01/2026 10:00:04.00 ", Timer, "0x0003", "Search", "Crawler", "xyz9", "Medium", "Crawl failed", "c4") });
            return new[] { a, b };
        }

        static T Get<T>(Form viewer, string field) => Ui.Field<T>(viewer, field);

        // Runs body on its own STA thread with a viewer shown on the given files.
        static void WithViewer(string[] files, Action<DialogULSViewerForm> body)
        {
            Ui.Sta(() =>
            {
                using (DialogULSViewerForm viewer = new DialogULSViewerForm())
                {
                    // FileNames is set before Show, and DoEvents lets the form handle its pending
                    // messages, so the grid is expected to be filled before body runs.
                    viewer.FileNames = files;
                    viewer.Show();
                    Application.DoEvents();
                    body(viewer);
                    viewer.Close();
                }
            });
        }

        // Presses a button; a message box it opens is answered with answer. Returns the box's caption, or null.
        static string Press(Form viewer, string button, DialogResult answer = DialogResult.Yes)
        {
            string caption = null;
            // The viewer is passed as a kept form, so only forms the click opens are answered, and
            // the caption records the first of them.
            Ui.Answering(open => { caption = open.Text; return answer; }, () => Get<Button>(viewer, button).PerformClick(), viewer);
            return caption;
        }

        static void Select(Form viewer, int row)
        {
            DataGridView grid = Get<DataGridView>(viewer, "uLSDataGridView");
            // Making a row's first cell current makes that row current, which is where Next and
            // Previous start and what the message detail box shows.
            grid.CurrentCell = grid.Rows[row].Cells[0];
        }

        static int CurrentRow(Form viewer) => Get<DataGridView>(viewer, "uLSDataGridView").CurrentRow.Index;

        static void Choose(Form viewer, string listBox, string items)
        {
            ListBox list = Get<ListBox>(viewer, listBox);
            // RemoveEmptyEntries makes an empty string select nothing, so a theory case can leave
            // a list unfiltered.
            foreach (string item in items.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                list.SetSelected(list.Items.IndexOf(item), true);
        }

        [Fact]
        public void LoadShowsEveryFileWithContinuationsJoinedAndTheSelectedRowsMessage()
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Assert.Equal(4, Get<DataGridView>(viewer, "uLSDataGridView").Rows.Count);
                Assert.Equal(new object[] { Timer + " (ID: 16", W3wp }, Get<ListBox>(viewer, "processesListBox").Items.Cast<object>());
                Select(viewer, 0);
                // The trailing '...' of the first part and the leading '...' of the continuation
                // are both dropped, and the two parts are joined with nothing between them.
                Assert.Equal("Start of a long messageand its end", Get<TextBox>(viewer, "messageDetailTextBox").Text);
                Select(viewer, 2);
                Assert.Equal("Crawl started", Get<TextBox>(viewer, "messageDetailTextBox").Text);
            });
        }

        /// <summary>
        /// Rows: 0 w3wp/Medium/General/c1/0x0001, 1 w3wp/High/Search/Query/c2/0x0002, 2
        /// timer/High/Search/Crawler/xyz9/c2/0x0003, 3 timer/Medium/Search/Crawler/xyz9/c4/0x0003.
        /// In the last case, {c2} matches rows 1 and 2, and thread 0x0003 leaves row 2, so braces
        /// around a correlation are accepted.
        /// </summary>
        [Theory]
        [InlineData(W3wp, "", "", "", "", "", "", 2)]
        [InlineData(Timer + " (ID: 16", "Medium", "", "", "", "", "", 1)]
        [InlineData(W3wp + "|" + Timer + " (ID: 16", "High", "Search", "", "", "", "", 2)]
        [InlineData("", "", "Search", "Crawler", "xyz9", "", "", 2)]
        [InlineData("", "", "", "", "", "{c2}", "0x0003", 1)]
        public void FindShowsOnlyRowsMatchingEveryFilter(string processes, string levels, string area, string category,
            string eventId, string correlation, string threadId, int rows)
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Choose(viewer, "processesListBox", processes);
                Choose(viewer, "levelsListBox", levels);
                Get<ComboBox>(viewer, "areaComboBox").Text = area;
                Get<ComboBox>(viewer, "categoryComboBox").Text = category;
                Get<ComboBox>(viewer, "eventIdComboBox").Text = eventId;
                Get<TextBox>(viewer, "correlationTextBox").Text = correlation;
                Get<TextBox>(viewer, "threadIdTextBox").Text = threadId;
                Assert.Null(Press(viewer, "findButton"));
                Assert.Equal(rows, Get<DataGridView>(viewer, "uLSDataGridView").Rows.Count);
            });
        }

        [Fact]
        public void FindReparsesTheFilesAndKeepsTheFilter()
        {
            string[] files = WriteLogs();
            WithViewer(files, viewer =>
            {
                Get<ComboBox>(viewer, "areaComboBox").Text = "Search";
                // The appended line also has area Search, so a Find that rereads the files shows
                // rows 1, 2 and 3 plus the new line, four in all.
                File.AppendAllLines(files[1], new[] { Line("12/01/2026 10:00:05.00 ", Timer, "0x0004", "Search", "Crawler", "xyz9", "High", "Crawl done", "c4") });
                Assert.Null(Press(viewer, "findButton"));
                Assert.Equal(4, Get<DataGridView>(viewer, "uLSDataGridView").Rows.Count);
            });
        }

        [Fact]
        public void ClearShowsAllRowsAgain()
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Choose(viewer, "processesListBox", Timer + " (ID: 16");
                Choose(viewer, "levelsListBox", "Medium");
                Get<ComboBox>(viewer, "areaComboBox").Text = "Search";
                Get<ComboBox>(viewer, "categoryComboBox").Text = "Crawler";
                Get<ComboBox>(viewer, "eventIdComboBox").Text = "xyz9";
                Get<TextBox>(viewer, "correlationTextBox").Text = "c4";
                Get<TextBox>(viewer, "threadIdTextBox").Text = "0x0003";
                Press(viewer, "findButton");
                // Only row 3 meets every filter at once.
                Assert.Equal(1, Get<DataGridView>(viewer, "uLSDataGridView").Rows.Count);
                Assert.Null(Press(viewer, "findClearButton"));
                Assert.Equal(4, Get<DataGridView>(viewer, "uLSDataGridView").Rows.Count);
            });
        }

        [Fact]
        public void NextMovesToTheFollowingMatchingMessage()
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Select(viewer, 0);
                // The correlation box serves here as the search text. Row 0 also contains 'Start'
                // but is skipped as the starting row, and row 2's 'Crawl started' is found, so the
                // match ignores case.
                Get<TextBox>(viewer, "correlationTextBox").Text = "START";
                Assert.Null(Press(viewer, "findNextButton"));
                Assert.Equal(2, CurrentRow(viewer));
            });
        }

        [Fact]
        public void NextWithAnEmptyCorrelationBoxStays()
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Select(viewer, 0);
                Assert.Null(Press(viewer, "findNextButton"));
                Assert.Equal(0, CurrentRow(viewer));
            });
        }

        [Fact]
        public void PreviousMovesToTheEarlierMatchingMessage()
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Select(viewer, 3);
                Get<TextBox>(viewer, "correlationTextBox").Text = "failed";
                Assert.Null(Press(viewer, "findPreviousButton"));
                // Searching back from row 3 skips its own 'Crawl failed' and stops at row 1,
                // 'Query failed'.
                Assert.Equal(1, CurrentRow(viewer));
            });
        }

        [Theory]
        [InlineData(DialogResult.Yes, 1)]
        [InlineData(DialogResult.No, 3)]
        public void NextAfterTheLastMatchAsksToWrapToTheTop(DialogResult answer, int row)
        {
            WithViewer(WriteLogs(), viewer =>
            {
                Select(viewer, 3);
                Get<TextBox>(viewer, "correlationTextBox").Text = "failed";
                // Row 3 is the last match, so Next opens a box captioned 'Search'. Yes wraps to
                // the top and finds row 1, and No leaves row 3 current.
                Assert.Equal("Search", Press(viewer, "findNextButton", answer));
                Assert.Equal(row, CurrentRow(viewer));
            });
        }
    }
}
