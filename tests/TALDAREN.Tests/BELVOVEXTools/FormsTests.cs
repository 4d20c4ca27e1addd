/*
 * Exercises the BELVOVEX WinForms controls, both on their own and as grid cell editors. EditCell
 * builds a shown form holding a one-row DataGridView and lets a test drive an editing control. It
 * then commits the control's formatted value through the cell's parse step and returns the cell
 * value. DrawItem calls the protected OnDrawItem by reflection, so owner-drawn lists paint one
 * entry off screen. Private fields and internal types are reached by reflection where the controls
 * offer no public route. Tests in the WinForms collection run one after another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BELVOVEX.Tools.Windows.Forms;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    // Needs a display: run under xvfb-run.
    [Collection("WinForms")]
    public class FormsTests
    {
        /// <summary>
        /// Plain row type for binding. The third person in the list built below leaves Town null,
        /// so an entry without a second text can be painted.
        /// </summary>
        public class Person
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Town { get; set; }
        }

        /// <summary>
        /// Edits the first cell of a one-row grid the way the grid commits an edit: the column's editing control takes the
        /// edit, its formatted value goes through the cell's ParseFormattedValue into Value. (Mono's DataGridView swaps its
        /// own text box in for editors of text-box cells, so BeginEdit would not reach these editors there.)
        /// </summary>
        private static object EditCell(DataGridViewColumn column, Action<Control> edit, Type editType = null)
        {
            using (var form = new Form())
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
                form.Controls.Add(grid);
                grid.Columns.Add(column);
                grid.Rows.Add();
                form.Show();
                grid.CurrentCell = grid.Rows[0].Cells[0];
                var cell = grid.CurrentCell;
                // An explicit editType overrides the cell's own EditType, which lets a test host
                // an editor that no column type offers.
                var editor = (IDataGridViewEditingControl)Activator.CreateInstance(editType ?? cell.EditType);
                editor.EditingControlDataGridView = grid;
                // The editor is parented on the form rather than placed in the grid; only
                // EditingControlDataGridView ties it to the grid.
                form.Controls.Add((Control)editor);
                edit((Control)editor);
                // The commit mirrors the grid: the editor's Commit value is parsed with the cell's
                // inherited style, so the column's ValueType decides what Value holds. For
                // example, the text 42 becomes an int for an Int32 mask column.
                cell.Value = cell.ParseFormattedValue(editor.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit), cell.InheritedStyle, null, null);
                // The value is read before the using block disposes the form and the grid.
                return cell.Value;
            }
        }

        /// <summary>Paints the entry at index the way the list does.</summary>
        private static void DrawItem(ComboBox combo, int index)
        {
            // The bitmap serves only as a paint target. The bounds match its size, and
            // DrawItemState.None paints the entry as neither selected nor focused.
            using (var bitmap = new Bitmap(240, 18))
            using (var graphics = Graphics.FromImage(bitmap))
                typeof(ComboBox).GetMethod("OnDrawItem", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(combo, new object[] { new DrawItemEventArgs(graphics, combo.Font, new Rectangle(0, 0, 240, 18), index, DrawItemState.None) });
        }

        [Fact]
        public void DateTextBoxFormatsValueAndTakesTheCalendarDate()
        {
            using (var box = new DateTextBox())
            {
                // A round-trip ISO string is accepted and shown in the current culture's short
                // date pattern. Text that does not parse leaves an empty value.
                box.Value = new DateTime(2024, 3, 5).ToString("o");
                Assert.Equal(new DateTime(2024, 3, 5).ToShortDateString(), box.Value);
                box.Value = "kein Datum";
                Assert.Equal("", box.Value);

                // The inner button and text box are private fields, reached by reflection so the
                // test can drive the calendar.
                var button = (Button)typeof(DateTextBox).GetField("button", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                var textBox = (TextBox)typeof(DateTextBox).GetField("textBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                textBox.Text = "kein Datum";   // typed: the calendar opens at today
                DateTime opened = DateTime.MinValue;
                Assert.NotNull(button.Image);
                box.CustomFormat = "yyyy-MM-dd";
                bool changed = false;
                box.ValueChanged += (s, e) => changed = true;
                // The timer must start before the click, because PerformClick returns only after
                // the date dialog closes. The dialog's message loop is what lets the ticks run.
                // Ticks that come before the dialog appears return early and keep polling.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<FormSelectDate>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    timer.Stop();
                    // This is read before SetDate, so the assert below sees the date the calendar
                    // opened at, not the date that was chosen.
                    opened = dialog.monthCalendar.SelectionStart;
                    dialog.monthCalendar.SetDate(new DateTime(2025, 6, 9));
                    dialog.buttonOK.PerformClick();
                };
                timer.Start();
                button.PerformClick();
                timer.Dispose();
                Assert.Equal(DateTime.Today, opened);
                Assert.True(changed);
                // The chosen date comes back in the CustomFormat set before the dialog opened, and
                // it raises ValueChanged.
                Assert.Equal("2025-06-09", box.Value);
            }
        }

        [Fact]
        public void NullableDateTimePickerHoldsNullOrDateAndEditsAGridCell()
        {
            using (var picker = new NullableDateTimePicker { Format = DateTimePickerFormat.Short })
            {
                picker.Value = null;
                Assert.Null(picker.Value);
                Assert.Equal(DateTimePickerFormat.Short, picker.Format);
                picker.Value = new DateTime(2024, 3, 5);
                Assert.Equal(new DateTime(2024, 3, 5), picker.Value);
            }

            // The editor is internal and no column of BELVOVEX.Tools hosts it.
            var editType = typeof(NullableDateTimePicker).Assembly.GetType("BELVOVEX.Tools.Windows.Forms.NullableDateTimePickerEditingControl");
            // A text-box column whose ValueType is DateTime makes the commit parse the picker's
            // short date text into a DateTime.
            var value = EditCell(new DataGridViewTextBoxColumn { ValueType = typeof(DateTime) }, c =>
            {
                var editor = (IDataGridViewEditingControl)c;
                // An empty cell gives an empty formatted value, and unparsable text clears the
                // picker to null rather than throwing.
                Assert.Equal("", editor.EditingControlFormattedValue);
                editor.EditingControlFormattedValue = "kein Datum";
                Assert.Null(((NullableDateTimePicker)c).Value);
                editor.EditingControlFormattedValue = new DateTime(2024, 3, 5).ToShortDateString();
                Assert.Equal(new DateTime(2024, 3, 5), ((NullableDateTimePicker)c).Value);
                Assert.True(editor.EditingControlValueChanged);
            }, editType);
            Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(value));   // Mono's text cell keeps the text
        }

        [Fact]
        public void ColorComboBoxSelectsAColourAndEditsAGridCell()
        {
            using (var combo = new ColorComboBox())
            {
                combo.Color = Color.Teal;
                Assert.Equal(Color.Teal, combo.Color);
                // The list holds only the colours added as items; a system colour such as the
                // Control colour is not among them.
                Assert.DoesNotContain(Color.FromKnownColor(KnownColor.Control), combo.Items.Cast<Color>());

                // Painting another entry of the list leaves the chosen colour.
                DrawItem(combo, 0);
                Assert.Equal(Color.Teal, combo.Color);
            }

            // The column's editor takes a colour name as formatted text, and the commit parses it
            // into a Color.
            var value = EditCell(new ColorComboBoxColumn(), c => ((IDataGridViewEditingControl)c).EditingControlFormattedValue = "Red");
            Assert.Equal(Color.Red, value);
        }

        [Fact]
        public void DoubleComboBoxTakesASecondMemberAndEditsAGridCell()
        {
            var people = new BindingSource { DataSource = new[] { new Person { Id = 1, Name = "Anna", Town = "Berlin" }, new Person { Id = 2, Name = "Ben", Town = "Bonn" }, new Person { Id = 3, Name = "Cem" } } };
            using (var form = new Form())
            {
                // DisplayMember2 names a second field that is painted beside the display member in
                // each entry.
                var combo = new DoubleComboBox { DataSource = people, DisplayMember = "Name", DisplayMember2 = "Town" };
                form.Controls.Add(combo);
                form.Show();
                Assert.Equal("Town", combo.DisplayMember2);
                combo.SelectedIndex = 1;
                Assert.Same(people[1], combo.SelectedItem);
                // The third person has no town, so this paints an entry whose second field is
                // null.
                DrawItem(combo, 2);   // no town

                // Before a DataSource the name is kept; with a table or a list it takes the column's or property's name.
                var byTable = new DoubleComboBox { DisplayMember2 = "Town" };
                Assert.Equal("Town", byTable.DisplayMember2);
                form.Controls.Add(byTable);
                // With an empty second member, a table source paints only the first column.
                byTable.DisplayMember2 = "";
                byTable.DataSource = Towns();
                byTable.DisplayMember = "Name";
                DrawItem(byTable, 0);
                // The lower-case name is matched against the table's columns and stored in the
                // column's own spelling. The list source below does the same for a property name.
                byTable.DisplayMember2 = "town";
                Assert.Equal("Town", byTable.DisplayMember2);
                var byList = new DoubleComboBox { DataSource = new List<Person> { new Person { Name = "Cem" } }, DisplayMember2 = "town" };
                Assert.Equal("Town", byList.DisplayMember2);
            }

            var column = new DoubleComboBoxColumn { DataSource = people, DisplayMember = "Name", ValueMember = "Id", DisplayMember2 = "Town", DividerOffset = -5 };
            // A negative divider offset is raised to zero.
            Assert.Equal(0, column.DividerOffset);
            var value = EditCell(column, c =>
            {
                var combo = (ComboBox)c;
                // The editing control's type is not named here, so its DisplayMember2 is set by
                // reflection; this repeats the standalone checks inside the grid editor.
                var displayMember2 = c.GetType().GetProperty("DisplayMember2");
                displayMember2.SetValue(c, "Town");
                Assert.Equal("Town", displayMember2.GetValue(c));
                displayMember2.SetValue(c, "");
                combo.DataSource = Towns();
                combo.DisplayMember = "Name";
                DrawItem(combo, 0);
                displayMember2.SetValue(c, "town");
                Assert.Equal("Town", displayMember2.GetValue(c));
                combo.DataSource = people;
                combo.DisplayMember = "Name";
                combo.ValueMember = "Id";
                combo.SelectedIndex = 1;
                // SelectedIndex 1 picks the second person, whose Id of 2 is the ValueMember.
                Assert.Equal(2, combo.SelectedValue);
                DrawItem(combo, 2);
            });
            Assert.Equal("Ben", value);   // Mono's combo cell keeps the text; .NET's maps it to ValueMember
        }

        /// <summary>
        /// A one-row table with Name and Town columns, used to check member lookup against
        /// DataTable columns.
        /// </summary>
        private static DataTable Towns()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Town");
            table.Rows.Add("Anna", "Berlin");
            return table;
        }

        [Fact]
        public void MaskedTextBoxColumnParsesTheMaskedTextIntoItsType()
        {
            // ValidatingType is given as a type name. The mask 00000 takes up to five digits, and
            // the commit turns the text 42 into the int 42.
            var column = new MaskedTextBoxColumn { Mask = "00000", ValidatingType = "System.Int32" };
            Assert.Equal(42, EditCell(column, c => ((IDataGridViewEditingControl)c).EditingControlFormattedValue = "42"));
            bool left = false, changedOnLeave = false;
            // The clone keeps the mask and ValidatingType, so it is checked with the same
            // settings.
            Assert.Equal(0, EditCell((DataGridViewColumn)column.Clone(), c =>
            {
                // The mask takes digits only, and for this input the test expects a cell value of
                // 0.
                c.Text = "x";
                // The handlers are attached after the text is set, so only events raised by the
                // leave itself are counted.
                c.Leave += (s, e) => left = true;
                c.TextChanged += (s, e) => changedOnLeave = true;
                // OnLeave is protected and is invoked by reflection to simulate losing focus.
                // Leaving must raise Leave without rewriting the text.
                typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
            }));
            Assert.True(left);
            Assert.False(changedOnLeave);
        }

        [Fact]
        public void RichTextBoxExTakesPlainTextOrRtf()
        {
            using (var box = new RichTextBoxEx())
            {
                int raised = 0;
                box.RtfChanged += (s, e) => raised++;
                // Text that is not RTF is taken as plain text rather than rejected.
                box.Rtf = "plain";
                Assert.Equal("plain", box.Text);
                box.Rtf = @"{\rtf1\ansi fett}";
                // The text is trimmed because RichTextBox may add a trailing line break to text
                // read from RTF.
                Assert.Equal("fett", box.Text.Trim());
                // At least one raise per assignment is expected; further raises are allowed.
                Assert.True(raised >= 2);
                box.Rtf = null;   // an empty bound field
                Assert.Equal("", box.Text);
            }
        }
    }
}
