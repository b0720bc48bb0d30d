// Stand-in for the IBS program's own date range control, which can't be had.
using NORVORA;
using System;
using System.Windows.Forms;

namespace IBS
{
    public class ucDateRange : UserControl
    {
        public readonly ucDatePicker dtpDateRangeFrom = new ucDatePicker();
        public readonly ucDatePicker dtpDateRangeTo = new ucDatePicker { Left = 130 };

        public ucDateRange()
        {
            Controls.AddRange(new Control[] { dtpDateRangeFrom, dtpDateRangeTo });
            Size = new System.Drawing.Size(250, dtpDateRangeFrom.Height);
        }
    }

    // A date picker that a user can leave empty by unticking it: its Value is then DateTime.MinValue.
    public class ucDatePicker : DateTimePicker
    {
        public ucDatePicker()
        {
            Width = 120;
            Format = DateTimePickerFormat.Short;
            ShowCheckBox = true;
            Checked = false;
        }

        /// <summary>
        /// DateTimePicker.Value gives the date even when unticked and throws below MinDate; this
        /// property instead maps unticked to DateTime.MinValue in both directions.
        /// </summary>
        public new DateTime Value
        {
            get => Checked ? base.Value : DateTime.MinValue;
            set
            {
                if (!value.IsNullOrEmpty()) base.Value = value;
                Checked = !value.IsNullOrEmpty();
            }
        }
    }
}
