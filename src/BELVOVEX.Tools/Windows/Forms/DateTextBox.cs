/*
 * Date entry made of a text box and a calendar button. Text goes through CheckFormat on every read
 * and write of Value, so Value is always either empty or a date rendered in the current Format.
 * The button opens a modal calendar dialog seeded from the current text. On OK it writes the
 * chosen date back and raises ValueChanged.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System;
using System.Drawing;

namespace BELVOVEX.Tools.Windows.Forms
{
    [DefaultBindingProperty("Text")]
    public partial class DateTextBox : UserControl
    {
        /// <summary>
        /// Format and customFormat drive both CheckFormat and the text written after the dialog
        /// closes.
        /// </summary>
        private DateTimePickerFormat format;
        private string customFormat;

        /// <summary>
        /// Raised only after a date is chosen in the calendar dialog; typing and setting Value do
        /// not raise it.
        /// </summary>
        public event EventHandler ValueChanged;

        public DateTextBox()
        {
            InitializeComponent();
            format = DateTimePickerFormat.Short;
        }

        [Browsable(true)]
        public DateTimePickerFormat Format
        {
            get => format;
            // Changing Format does not reformat the current text; the new format applies at the
            // next read or write of Value.
            set
            {
                if (format != value)
                    format = value;
            }
        }

        [Browsable(true), Bindable(true)]
        public string Value
        {
            // Text that is not a date, such as "abc", reads back as empty text.
            get => CheckFormat(textBox.Text);
            set
            {
                // The raw text is compared with the raw input, then the normalised input is
                // written.
                if (textBox.Text != value)
                    textBox.Text = CheckFormat(value);
            }
        }

        [Browsable(true)]
        public HorizontalAlignment TextAlign
        {
            get => textBox.TextAlign;
            set
            {
                if (textBox.TextAlign != value)
                    textBox.TextAlign = value;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        [Browsable(true)]
        public FlatStyle FlatStyle
        {
            get => button.FlatStyle;
            set => button.FlatStyle = value;
        }

        [Browsable(true)]
        public string CustomFormat
        {
            get => customFormat;
            set
            {
                if (customFormat != value)
                {
                    customFormat = value;
                    // A new custom format also switches Format to Custom; assigning the same
                    // string again changes nothing.
                    format = DateTimePickerFormat.Custom;
                }
            }
        }

        /// <summary>
        /// Matches the designer layout: an 80 px text box plus a 20 px button at x 80.
        /// </summary>
        protected override Size DefaultSize => new Size(100, 20);

        private string CheckFormat(string s)
        {
            // Parsing uses the current culture.
            if (!DateTime.TryParse(s, out DateTime t))
                return "";

            // A format outside the four cases returns the input unchanged. In Custom mode with no
            // custom format set, ToString(null) gives the general date and time pattern.
            switch (format)
            {
                case DateTimePickerFormat.Long:
                    s = t.ToLongDateString();
                    break;
                case DateTimePickerFormat.Short:
                    s = t.ToShortDateString();
                    break;
                case DateTimePickerFormat.Time:
                    s = t.ToShortTimeString();
                    break;
                case DateTimePickerFormat.Custom:
                    s = t.ToString(customFormat);
                    break;
            }
            return s;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            using (FormSelectDate frm = new FormSelectDate())
            {
                frm.BackColor = BackColor;
                frm.buttonOK.FlatStyle = button.FlatStyle;

                // The dialog starts at today unless the text box holds a date, which is parsed in
                // its place.
                DateTime t = DateTime.Today;

                if (!string.IsNullOrWhiteSpace(textBox.Text) && !DateTime.TryParse(textBox.Text, out t))
                    t = DateTime.Today;

                frm.monthCalendar.SetDate(t);

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    string s = "";
                    // Same switch as CheckFormat, applied directly to the selected date.
                    switch (format)
                    {
                        case DateTimePickerFormat.Long:
                            s = frm.monthCalendar.SelectionStart.ToLongDateString();
                            break;
                        case DateTimePickerFormat.Short:
                            s = frm.monthCalendar.SelectionStart.ToShortDateString();
                            break;
                        case DateTimePickerFormat.Time:
                            s = frm.monthCalendar.SelectionStart.ToShortTimeString();
                            break;
                        case DateTimePickerFormat.Custom:
                            s = frm.monthCalendar.SelectionStart.ToString(customFormat);
                            break;
                    }
                    textBox.Text = s;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
