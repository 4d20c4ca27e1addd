/*
 * A DateTimePicker whose Value may be empty. Value is an object: null or DBNull shows blank text
 * (the base picker is switched to a custom format of one space), a DateTime shows in the chosen
 * Format. Format and CustomFormat keep the caller's choice while the base shows the blank one.
 * Picking a date from the drop-down calendar fills an empty picker.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    public class NullableDateTimePicker : DateTimePicker
    {
        private bool isNull;
        private DateTimePickerFormat format;
        private string customFormat;

        public NullableDateTimePicker()
        {
            format = base.Format;
            customFormat = base.CustomFormat;
        }

        [Bindable(true)]
        public new object Value
        {
            get => isNull ? null : (object)base.Value;
            set
            {
                if (value == null || value == DBNull.Value)
                {
                    if (isNull)
                        return;
                    isNull = true;
                    ApplyFormat();
                    OnValueChanged(EventArgs.Empty);
                    return;
                }

                var date = Convert.ToDateTime(value);
                bool wasNull = isNull;
                isNull = false;
                ApplyFormat();
                if (base.Value != date)
                    base.Value = date;
                else if (wasNull)
                    OnValueChanged(EventArgs.Empty);
            }
        }

        public new DateTimePickerFormat Format
        {
            get => format;
            set
            {
                format = value;
                ApplyFormat();
            }
        }

        public new string CustomFormat
        {
            get => customFormat;
            set
            {
                customFormat = value;
                ApplyFormat();
            }
        }

        protected override void OnCloseUp(EventArgs eventargs)
        {
            if (isNull)
                Value = base.Value;
            base.OnCloseUp(eventargs);
        }

        private void ApplyFormat()
        {
            base.CustomFormat = isNull ? " " : customFormat;
            base.Format = isNull ? DateTimePickerFormat.Custom : format;
        }
    }
}
