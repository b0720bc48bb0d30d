// Stand-in for NORVORA's J2BasePI plug-in library, which can't be had: the interfaces that the IBS
// program calls a plug-in through, its settings events, and the dialog form that plug-ins fill.
using IBS_DAL;
using IBSPI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace J2BasePI
{
    public enum enumPluginSettingsType { ePopulateTransactionLines }

    public delegate void PluginSettingsEventHandler(object sender, PluginSettingsEventArgs e);

    public class PluginSettingsEventArgs : EventArgs
    {
        public enum enumSettingAction { ceRead, ceWrite }

        public enumSettingAction SettingAction { get; set; }
        public IIBSPI Plugin { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }

    public interface iJ2BasePI
    {
        string GetMenu(enumLedger Ledger, enumSubLedger SubLedger);
    }

    public interface iJ2BaseSettingsPI
    {
        event CancelEventHandler PropertyGridSettings;
        event PluginSettingsEventHandler SettingsAction;
        enumPluginSettingsType enuSettingsType { get; set; }
        void EditSettings();
    }

    public interface iPopulateTransactionLines
    {
        void PopulateWithItems(Transaction2 oTransaction);
    }
}

namespace J2BasePI.App_Library
{
    // A dialog that lays out each caption and control one under the other, above OK and Cancel.
    public class myAutoForm : Form
    {
        private readonly FlowLayoutPanel _Panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel _Buttons = new FlowLayoutPanel { AutoSize = true };

        public myAutoForm()
        {
            var oOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var oCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            _Buttons.Controls.AddRange(new Control[] { oOK, oCancel });
            _Panel.Controls.Add(_Buttons);
            Controls.Add(_Panel);
            AcceptButton = oOK;
            CancelButton = oCancel;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void AddControl(string caption, Control control)
        {
            _Panel.Controls.Add(new Label { Text = caption, AutoSize = true });
            _Panel.Controls.Add(control);
            _Panel.Controls.SetChildIndex(_Buttons, _Panel.Controls.Count - 1);
        }
    }
}
