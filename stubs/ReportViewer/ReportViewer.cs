// A plain stand-in for Microsoft ReportViewer (Microsoft.Reporting.WinForms), which no package
// registry serves, with only the members the program calls: the ReportViewer control (LocalReport,
// ProcessingMode, the Print event, RefreshReport), LocalReport (ReportPath, EnableExternalImages,
// SetParameters, DataSources, Render), ReportParameter, ReportDataSource, Warning and
// CreateStreamCallback. It is no renderer: RefreshReport shows the text boxes of the report
// definition (RDLC) as plain labels, and Render writes blank EMF pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode
    {
        Local,
        Remote
    }

    public delegate Stream CreateStreamCallback(string name, string fileNameExtension, Encoding encoding,
                                                string mimeType, bool willSeek);

    public sealed class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public sealed class ReportDataSource
    {
        /// <summary>The name must equal the Name of a DataSet in the report definition.</summary>
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        /// <summary>A list, array or DataTable of rows, or a single object.</summary>
        public object Value { get; set; }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public sealed class Warning
    {
        public string Message { get; internal set; }
    }

    public sealed class LocalReport
    {
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        private XDocument definition;
        private string loadedPath;

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public string ReportPath { get; set; }
        public bool EnableExternalImages { get; set; }
        public ReportDataSourceCollection DataSources { get; private set; }

        /// <summary>Throws when the definition can't be read or doesn't declare a parameter.</summary>
        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            XDocument rdlc = Definition();
            foreach (ReportParameter p in values)
            {
                bool declared = Elements(rdlc.Root, "ReportParameter")
                    .Any(e => (string)e.Attribute("Name") == p.Name);
                if (!declared)
                    throw new ArgumentException("An attempt was made to set a report parameter '" + p.Name +
                                                "' that is not defined in this report.");
                parameters[p.Name] = p.Value;
            }
        }

        /// <summary>
        /// Only the "Image" format; one blank EMF page (the size of the deviceInfo's PageWidth and
        /// PageHeight) goes to each stream the callback gives.
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream,
                             out Warning[] warnings)
        {
            if (format != "Image")
                throw new NotSupportedException("Only the Image format is rendered: " + format);
            Definition(); // a missing definition throws here too
            XElement info = XElement.Parse(deviceInfo);
            double width = Inches((string)info.Element("PageWidth") ?? "8.5in");
            double height = Inches((string)info.Element("PageHeight") ?? "11in");

            byte[] page = BlankEmf(width, height);
            string name = ReportPath.Split('/', '\\').Last();
            name = name.EndsWith(".rdlc", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 5) : name;
            Stream stream = createStream(name, "EMF", null, "image/emf", true);
            stream.Write(page, 0, page.Length);
            warnings = new Warning[0];
        }

        /// <summary>Each text box's text, in document order.</summary>
        internal List<string> TextBoxes()
        {
            XDocument rdlc = Definition();
            var texts = new List<string>();
            foreach (XElement box in Elements(rdlc.Root, "Textbox"))
            {
                XElement direct = box.Elements().FirstOrDefault(e => e.Name.LocalName == "Value");
                IEnumerable<string> lines;
                if (direct != null)
                    lines = new[] { Evaluate(box, (string)direct) };
                else
                    lines = Elements(box, "Paragraph").Select(p => string.Concat(
                        Elements(p, "TextRun").Select(r => Evaluate(box, (string)r.Elements()
                            .FirstOrDefault(e => e.Name.LocalName == "Value")))));
                texts.Add(string.Join(Environment.NewLine, lines));
            }
            return texts;
        }

        private static readonly Regex FieldExpr = new Regex(@"^=\s*Fields!(\w+)\.Value\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex FirstExpr = new Regex(@"^=\s*First\(\s*Fields!(\w+)\.Value\s*,\s*""([^""]+)""\s*\)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex ParameterExpr = new Regex(@"^=\s*Parameters!(\w+)\.Value\s*$", RegexOptions.IgnoreCase);

        private string Evaluate(XElement box, string expression)
        {
            if (expression == null)
                return "";
            Match m;
            if ((m = ParameterExpr.Match(expression)).Success)
            {
                string value;
                return parameters.TryGetValue(m.Groups[1].Value, out value) ? value : "";
            }
            if ((m = FirstExpr.Match(expression)).Success)
                return FieldValue(m.Groups[2].Value, m.Groups[1].Value);
            if ((m = FieldExpr.Match(expression)).Success)
            {
                // The data set of the enclosing data region (Tablix, List, Table...).
                XElement region = box.Ancestors().FirstOrDefault(a => a.Elements().Any(e => e.Name.LocalName == "DataSetName"));
                if (region != null)
                    return FieldValue((string)region.Elements().First(e => e.Name.LocalName == "DataSetName"), m.Groups[1].Value);
            }
            return expression; // constants, and expressions this stand-in doesn't compute
        }

        /// <summary>
        /// The field's DataField (its property or column name), read from the first row of the data
        /// source named like the data set.
        /// </summary>
        private string FieldValue(string dataSet, string field)
        {
            XElement set = Elements(Definition().Root, "DataSet").FirstOrDefault(d => (string)d.Attribute("Name") == dataSet);
            XElement declared = set == null ? null : Elements(set, "Field").FirstOrDefault(f => (string)f.Attribute("Name") == field);
            string member = declared == null ? field
                : (string)declared.Elements().FirstOrDefault(e => e.Name.LocalName == "DataField") ?? field;

            ReportDataSource source = DataSources.FirstOrDefault(s => s.Name == dataSet);
            if (source == null)
                return "";
            object row = source.Value;
            DataTable table = row as DataTable;
            if (table != null)
                row = table.Rows.Count > 0 ? table.Rows[0] : null;
            else if (row is IEnumerable && !(row is string))
                row = ((IEnumerable)row).Cast<object>().FirstOrDefault();

            object value = null;
            DataRow dataRow = row as DataRow;
            if (dataRow != null)
                value = dataRow.Table.Columns.Contains(member) ? dataRow[member] : null;
            else if (row != null)
            {
                var property = row.GetType().GetProperty(member);
                value = property == null ? null : property.GetValue(row, null);
            }
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private XDocument Definition()
        {
            if (definition == null || loadedPath != ReportPath)
            {
                if (string.IsNullOrEmpty(ReportPath) || !File.Exists(ReportPath))
                    throw new FileNotFoundException("The report definition for report '" + ReportPath +
                                                    "' could not be found.", ReportPath);
                using (Stream s = File.OpenRead(ReportPath))
                    definition = XDocument.Load(s);
                loadedPath = ReportPath;
            }
            return definition;
        }

        private static IEnumerable<XElement> Elements(XElement root, string localName)
        {
            return root.Descendants().Where(e => e.Name.LocalName == localName);
        }

        private static double Inches(string size)
        {
            Match m = Regex.Match(size.Trim(), @"^([\d.]+)\s*(in|cm|mm)$");
            if (!m.Success)
                throw new ArgumentException("Page size not in in, cm or mm: " + size);
            double value = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value == "in" ? value : value / (m.Groups[2].Value == "cm" ? 2.54 : 25.4);
        }

        /// <summary>
        /// An EMF with no drawing: EMR_HEADER (bounds at 96 dpi, frame in 0.01 mm) and EMR_EOF.
        /// </summary>
        private static byte[] BlankEmf(double widthIn, double heightIn)
        {
            int px = (int)Math.Round(widthIn * 96), py = (int)Math.Round(heightIn * 96);
            int mmx = (int)Math.Round(widthIn * 25.4), mmy = (int)Math.Round(heightIn * 25.4);
            const int headerSize = 108, eofSize = 20;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(1); w.Write(headerSize);                       // EMR_HEADER
            w.Write(0); w.Write(0); w.Write(px - 1); w.Write(py - 1);  // rclBounds, pixels
            w.Write(0); w.Write(0);                                 // rclFrame, 0.01 mm
            w.Write((int)Math.Round(widthIn * 2540) - 1); w.Write((int)Math.Round(heightIn * 2540) - 1);
            w.Write(0x464D4520);                                    // " EMF"
            w.Write(0x10000);                                       // version
            w.Write(headerSize + eofSize);                          // nBytes
            w.Write(2);                                             // nRecords
            w.Write((short)1); w.Write((short)0);                   // nHandles, reserved
            w.Write(0); w.Write(0); w.Write(0);                     // description, palette entries
            w.Write(px); w.Write(py);                               // szlDevice
            w.Write(mmx); w.Write(mmy);                             // szlMillimeters
            w.Write(0); w.Write(0); w.Write(0);                     // pixel format, OpenGL
            w.Write(mmx * 1000); w.Write(mmy * 1000);               // szlMicrometers
            w.Write(14); w.Write(eofSize); w.Write(0); w.Write(16); w.Write(eofSize); // EMR_EOF
            w.Flush();
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Shows the report's text boxes as labels, one under the other, under a toolbar whose print
    /// button raises Print.
    /// </summary>
    public class ReportViewer : UserControl
    {
        private readonly FlowLayoutPanel page = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            AutoScroll = true,
            BackColor = Color.White,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            Padding = new Padding(8)
        };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            ProcessingMode = ProcessingMode.Local;
            var toolbar = new ToolStrip { Dock = DockStyle.Top };
            toolbar.Items.Add(new ToolStripButton("Imprimir", null, (s, e) => OnPrint(new CancelEventArgs())));
            Controls.Add(page);
            Controls.Add(toolbar);
        }

        public LocalReport LocalReport { get; private set; }
        public ProcessingMode ProcessingMode { get; set; }

        public event CancelEventHandler Print;

        protected virtual void OnPrint(CancelEventArgs e)
        {
            if (Print != null)
                Print(this, e);
        }

        /// <summary>Like the real viewer, an error is shown in the control rather than thrown.</summary>
        public void RefreshReport()
        {
            page.Controls.Clear();
            List<string> texts;
            try
            {
                texts = LocalReport.TextBoxes();
            }
            catch (Exception ex)
            {
                texts = new List<string> { ex.Message };
            }
            foreach (string text in texts)
                page.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(700, 0) });
        }
    }
}
