/*
 * Builds the one window: a file list filled from a multi-select dialog, option rows whose buttons
 * hand the listed files to Converter, Merger, Toc and Pagenumber, a read-only log, and a caption
 * of machine identifiers. Each job button reads the list in its current order when clicked and
 * runs on the UI thread. It then logs either the returned paths or the exception's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace orange.forms {
    internal class MainForm : Form {
        //文件列表，顺序即合并顺序
        internal ListBox fileList = new() { Width = 640, Height = 120 };
        /// <summary>
        /// Each box holds every value of its enum and starts on the first, so the jobs' casts of
        /// SelectedItem to that enum always succeed.
        /// </summary>
        internal ComboBox convertType = Choices(typeof(ConvertType)), mergeType = Choices(typeof(MergeType)),
            tocFormat = Choices(typeof(TocFormat)), pagenumberPos = Choices(typeof(PagenumberPos)), pagenumberStyle = Choices(typeof(PagenumberStyle));
        internal CheckBox keepBookmark = Check("保留书签"), addEvenPage = Check("奇数页补空白页"), keepTmpPdf = Check("保留临时PDF");
        internal TextBox output = new() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Width = 640, Height = 120 };

        public MainForm() {
            Text = "orange";
            Width = 700;
            Height = 560;
            Button choose = new() { Text = "选择文件", AutoSize = true };
            // Choosing files replaces the whole list, and cancelling the dialog leaves the list
            // unchanged.
            choose.Click += delegate {
                using OpenFileDialog dialog = new() { Multiselect = true };
                if (dialog.ShowDialog() == DialogResult.OK) {
                    fileList.Items.Clear();
                    fileList.Items.AddRange(dialog.FileNames);
                }
            };
            // The bottom caption reads these values once, while the form is built, and its label
            // is kept nowhere else, so it never refreshes.
            SystemManagement machine = new();
            FlowLayoutPanel panel = new() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            // The Select calls are lazy, so each file is processed only when Job's loop pulls its
            // path: a throw on one file stops the rest, with earlier paths already logged. Merging
            // yields a single path, from Merger.Merge with the three check boxes for ToPdf and
            // from Merger.Compose for any other MergeType.
            panel.Controls.AddRange(new Control[] {
                Row(Caption("文件（按合并顺序）"), choose),
                fileList,
                Row(Caption("转换为"), convertType, Job("转换", () => Files.Select(f => Converter.Convert(f, (ConvertType)convertType.SelectedItem)))),
                Row(Caption("合并为"), mergeType, keepBookmark, addEvenPage, keepTmpPdf, Job("合并", () => new[] {
                    (MergeType)mergeType.SelectedItem == MergeType.ToPdf
                        ? Merger.Merge(Files, keepBookmark.Checked, addEvenPage.Checked, keepTmpPdf.Checked)
                        : Merger.Compose(Files.ToArray()) })),
                Row(Caption("目录格式"), tocFormat, Job("生成目录", () => Files.Select(f => Toc.Generate(f, (TocFormat)tocFormat.SelectedItem)))),
                Row(Caption("页码位置"), pagenumberPos, Caption("页码样式"), pagenumberStyle,
                    Job("添加页码", () => Files.Select(f => Pagenumber.Add(f, (PagenumberPos)pagenumberPos.SelectedItem, (PagenumberStyle)pagenumberStyle.SelectedItem)))),
                output,
                Caption("CPU：" + machine.cpuId + "  主板：" + machine.biosId + "  硬盘：" + machine.hardDiskId + "  MAC：" + machine.macAddr)
            });
            Controls.Add(panel);
        }

        /// <summary>
        /// A new list is built on each read, so a job sees the files as they stand at click time;
        /// the cast needs every item to be a string, as the dialog's file names are.
        /// </summary>
        List<string> Files => fileList.Items.Cast<string>().ToList();

        /// <summary>
        /// A button that runs the job and shows each path it returns, or the message of what it threw.
        /// </summary>
        Button Job(string text, Func<IEnumerable<string>> job) {
            Button button = new() { Text = text, Name = text, AutoSize = true };
            button.Click += delegate {
                try {
                    // job() is called inside the try, so exceptions raised while building the
                    // sequence and while enumerating it both reach the catch.
                    foreach (string path in job()) {
                        output.AppendText(path + Environment.NewLine);
                    }
                } catch (Exception e) {
                    output.AppendText(e.Message + Environment.NewLine);
                }
            };
            return button;
        }

        static ComboBox Choices(Type choices) {
            ComboBox box = new() { DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (object choice in Enum.GetValues(choices)) {
                box.Items.Add(choice);
            }
            box.SelectedIndex = 0;
            return box;
        }

        static CheckBox Check(string text) => new() { Text = text, AutoSize = true };

        static Label Caption(string text) => new() { Text = text, AutoSize = true, Anchor = AnchorStyles.Left };

        static FlowLayoutPanel Row(params Control[] controls) {
            FlowLayoutPanel row = new() { AutoSize = true };
            row.Controls.AddRange(controls);
            return row;
        }
    }
}
