/*
 * Reads tab-separated ULS log files into a DataTable and gathers the distinct values of five
 * columns. ParseFiles calls FillDataTable once per file, merges the tables, then builds five
 * sorted lists in a ULSData object from the merged rows. FillDataTable keeps only lines whose
 * first field parses as an en-US date, and folds lines marked with a trailing asterisk into the
 * previous row's message. It calls into Windows Forms during parsing, pumping messages and showing
 * message boxes.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

namespace MOSSControls
{
    public static class ULSParser
    {
        /// <summary>
        /// Each data line's tab-separated values fill the nine columns by position, so a line's
        /// fields must follow this column order.
        /// </summary>
        public static DataTable FillDataTable(string fileName)
        {
            StreamReader srUlsFile = null;
            try
            {
                DataTable dtUlsData = new DataTable("ULS Data");
                dtUlsData.Columns.Add("Timestamp", typeof(DateTime));
                dtUlsData.Columns.Add("Process", typeof(string));
                dtUlsData.Columns.Add("TID", typeof(string));
                dtUlsData.Columns.Add("Area", typeof(string));
                dtUlsData.Columns.Add("Cat", typeof(string));
                dtUlsData.Columns.Add("EventID", typeof(string));
                dtUlsData.Columns.Add("Level", typeof(string));
                dtUlsData.Columns.Add("Message", typeof(string));
                dtUlsData.Columns.Add("Session", typeof(string));
                // FileShare.ReadWrite lets the file be opened while another process still has it
                // open for writing.
                FileStream fsUlsFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                srUlsFile = new StreamReader(fsUlsFile);
                // The first line is read and skipped as a header; the columns come from the list
                // above, not from it.
                string[] filecolumns = srUlsFile.ReadLine().Split('\t');
                CultureInfo enus = CultureInfo.CreateSpecificCulture("en-US");
                while (srUlsFile.EndOfStream == false)
                {
                    string ulsline = srUlsFile.ReadLine();
                    try
                    {
                        string[] lineColumns = ulsline.Split('\t');
                        if (lineColumns != null && lineColumns.Length > 0)
                        {
                            DateTime validDate = new DateTime();
                            bool c2IsTimestampContd = false;
                            // A trailing asterisk on the timestamp marks a line that continues the
                            // previous entry's message; the asterisk is cut off so the date still
                            // parses.
                            if (lineColumns[0].EndsWith("*"))
                            {
                                lineColumns[0] = lineColumns[0].Substring(0, lineColumns[0].Length - 1);
                                c2IsTimestampContd = true;
                            }
                            // Lines whose first field is not an en-US date are dropped without
                            // notice, so blank lines and stray text never become rows.
                            if (DateTime.TryParse(lineColumns[0], enus, DateTimeStyles.None, out validDate))
                            {
                                // The round-trip format keeps the fractions of a second.
                                lineColumns[0] = validDate.ToString("o");
                                if (c2IsTimestampContd)
                                {
                                    try
                                    {
                                        // Trims leading and trailing dots from the previous row's
                                        // message, then appends this line's eighth field minus its
                                        // first three characters; "Request failed..." and
                                        // "...retrying" give "Request failedretrying".
                                        dtUlsData.Rows[dtUlsData.Rows.Count - 1]["Message"] = dtUlsData.Rows[dtUlsData.Rows.Count - 1]["Message"].ToString().Trim('.') + lineColumns[7].Substring(3);
                                    }
                                    catch (Exception exc1)
                                    {
                                        // When there is no previous row, fewer than eight fields,
                                        // or a message shorter than three characters, the
                                        // continuation is added as its own row.
                                        dtUlsData.Rows.Add(lineColumns);
                                    }
                                }
                                else
                                {
                                    dtUlsData.Rows.Add(lineColumns);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A line that cannot be added, such as one with more fields than the table
                        // has columns, shows the raw line and the exception, and parsing goes on.
                        System.Windows.Forms.MessageBox.Show(ulsline);
                        System.Windows.Forms.MessageBox.Show(exc.ToString());
                    }
                    // Processing pending window messages after each line keeps a Windows Forms UI
                    // responsive during long reads.
                    System.Windows.Forms.Application.DoEvents();
                }
                srUlsFile.Dispose();
                return dtUlsData;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Releases the file when a read fails too, e.g. an empty file with no header.
                if (srUlsFile != null) srUlsFile.Dispose();
            }
        }

        /// <summary>
        /// Expects at least one file name: with none, dt stays null and reading its rows fails. A
        /// file that fails to read stops the whole parse with an exception naming that file.
        /// </summary>
        public static ULSData ParseFiles(string[] fileNames)
        {
            ULSData Olsd = new ULSData();
            DataTable dt = null;
            foreach (string file in fileNames)
            {
                try
                {
                    DataTable tmp = FillDataTable(file);
                    // The first table is kept and later ones are merged into it; with the same
                    // schema and no primary key, Merge appends their rows.
                    if (dt == null) dt = tmp; else dt.Merge(tmp);
                }
                catch (Exception exc)
                {
                    throw new Exception(string.Format("There was an error parsing the file {0}. Is the file a ULS log?", file), exc);
                }
            }
            Olsd.Entries = dt;
            // Each list starts with an empty string, and the Contains checks below keep every
            // value once, so an empty column value adds no second entry; after sorting the empty
            // string comes first.
            Olsd.Processes.Add(string.Empty);
            Olsd.Areas.Add(string.Empty);
            Olsd.Categories.Add(string.Empty);
            Olsd.Levels.Add(string.Empty);
            Olsd.EventIds.Add(string.Empty);
            string val = null;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                val = dt.Rows[i]["Process"].ToString().Trim();
                if (!Olsd.Processes.Contains(val))
                {
                    Olsd.Processes.Add(val);
                }
                val = dt.Rows[i]["Area"].ToString().Trim();
                if (!Olsd.Areas.Contains(val))
                {
                    Olsd.Areas.Add(val);
                }
                val = dt.Rows[i]["Cat"].ToString().Trim();
                if (!Olsd.Categories.Contains(val))
                {
                    Olsd.Categories.Add(val);
                }
                val = dt.Rows[i]["Level"].ToString().Trim();
                if (!Olsd.Levels.Contains(val))
                {
                    Olsd.Levels.Add(val);
                }
                // Column lookup falls back to a case-insensitive match, so "EventId" finds the
                // EventID column.
                val = dt.Rows[i]["EventId"].ToString().Trim();
                if (!Olsd.EventIds.Contains(val))
                {
                    Olsd.EventIds.Add(val);
                }
            }

            // Appends a decimal ID to process names containing '['; for "svc [0x1F]", j is 4, the
            // text from index 7 is "1F]", cleaned to "1F" and parsed as hex 31, giving "svc [0x1F]
            // (ID: 31".
            for (int i = 0; i < Olsd.Processes.Count; i++)
            {
                try
                {
                    int j = Olsd.Processes[i].IndexOf('[');
                    if (j > -1)
                    {
                        // Entries were trimmed when collected, so j from the untrimmed string fits
                        // this trimmed one; a start past the end throws and is swallowed below,
                        // leaving the name unchanged.
                        string nid = Olsd.Processes[i].Trim().Substring(j + 3);
                        if (!string.IsNullOrEmpty(nid))
                        {
                            nid = nid.Replace("]", string.Empty).Replace("(", string.Empty);
                            // Only the list entry changes; the table's Process values keep the
                            // original text, so this label no longer equals the matching rows'
                            // values.
                            Olsd.Processes[i] = string.Concat(Olsd.Processes[i], " (ID: ", int.Parse(nid, System.Globalization.NumberStyles.HexNumber));
                        }
                    }
                }
                catch (Exception)
                { }
            }

            Olsd.Processes.Sort();
            Olsd.Areas.Sort();
            Olsd.Categories.Sort();
            Olsd.Levels.Sort();
            Olsd.EventIds.Sort();
            return Olsd;
        }
        /// <summary>
        /// Result of ParseFiles: the merged table plus one list per collected column; the
        /// constructor creates empty lists so values can be added directly.
        /// </summary>
        public class ULSData
        {
            public ULSData()
            {
                this.processesList = new List<string>();
                this.areasList = new List<string>();
                this.categoriesList = new List<string>();
                this.levelsList = new List<string>();
                this.eventIdsList = new List<string>();

            }
            DataTable dataTable;
            public DataTable Entries
            {
                get
                {
                    return this.dataTable;
                }
                set
                {
                    this.dataTable = value;
                }
            }
            List<string> processesList;
            public List<string> Processes
            {
                get
                {
                    return this.processesList;
                }
                set
                {
                    this.processesList = value;
                }
            }
            List<string> areasList;
            public List<string> Areas
            {
                get
                {
                    return this.areasList;
                }
                set
                {
                    this.areasList = value;
                }
            }
            List<string> categoriesList;
            public List<string> Categories
            {
                get
                {
                    return this.categoriesList;
                }
                set
                {
                    this.categoriesList = value;
                }
            }
            List<string> levelsList;
            public List<string> Levels
            {
                get
                {
                    return this.levelsList;
                }
                set
                {
                    this.levelsList = value;
                }
            }
            List<string> eventIdsList;
            public List<string> EventIds
            {
                get
                {
                    return this.eventIdsList;
                }
                set
                {
                    this.eventIdsList = value;
                }
            }

        }
    }
}
