// The example does the IBS program's part for this plug-in, and no more: it creates the plug-in,
// answers its settings events, shows what the program lists of it, and runs its jobs.
//   example                        the plug-in's details and its menu caption
//   example SALES_FILE SUPPLIER    populates a purchase order for SUPPLIER from the sales in SALES_FILE
//   example settings               edits the plug-in's settings
using IBS_DAL;
using IBSPI;
using J2_Populate_from_Sales_PI;
using J2BasePI;
using NORVORA.J2Errors;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// The settings dialog shown by PropertyGridSettings is Windows Forms, which expects a
    /// single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        var oPlugin = new PI();
        // Both handlers are attached before the listing is read, because the tests show that
        // Enabled and SortOrder throw when nothing handles SettingsAction.
        oPlugin.SettingsAction += SettingsAction;
        oPlugin.PropertyGridSettings += PropertyGridSettings;
        IIBSPI oListed = oPlugin;
        Console.WriteLine($"Name: {oListed.Name}");
        Console.WriteLine($"Version: {oListed.AboutVersion}");
        Console.WriteLine($"Date: {oListed.AboutDate}");
        Console.WriteLine($"Enabled: {oListed.Enabled}");
        Console.WriteLine($"SortOrder: {oListed.SortOrder}");
        Console.WriteLine($"Logo: {oListed.Logo.Width}x{oListed.Logo.Height}");
        Console.WriteLine($"Menu: {((iJ2BasePI)oPlugin).GetMenu(enumLedger.Purchase, enumSubLedger.Orders)}");
        try
        {
            if (args.Length == 1 && args[0] == "settings")
            {
                ((iJ2BaseSettingsPI)oPlugin).EditSettings();
                Console.WriteLine(File.ReadAllText(SettingFile(oPlugin, "General")));
                Console.WriteLine($"SortOrder: {oListed.SortOrder}");
            }
            else if (args.Length == 2)
            {
                // The plug-in takes the supplier from THCSCode and its sales from the
                // transaction's in-memory data context.
                var oOrder = new Transaction2();
                oOrder.TransactionHeader.THCSCode = args[1];
                foreach (string tLine in File.ReadAllLines(args[0]))
                {
                    // Fields are date, supplier, type, code and qty, parsed with the invariant
                    // culture, and Type keeps only the first character of its field. A blank or
                    // short line throws IndexOutOfRangeException, which the catch below doesn't
                    // take.
                    string[] aField = tLine.Split(',');
                    oOrder.DB.SalesLines.Add(new SalesLine
                    {
                        Date = DateTime.Parse(aField[0], CultureInfo.InvariantCulture),
                        Supplier = aField[1],
                        Type = aField[2][0],
                        Code = aField[3],
                        Qty = decimal.Parse(aField[4], CultureInfo.InvariantCulture)
                    });
                }
                ((iPopulateTransactionLines)oPlugin).PopulateWithItems(oOrder);
                // PopulateWithItems first asks for a date range; on Cancel it adds no line, so
                // nothing is printed.
                foreach (Item oLine in oOrder.TransactionLines)
                    Console.WriteLine($"{oLine.Type} {oLine.Code} {oLine.Qty}");
            }
        }
        catch (myAppException ex)
        {
            // myAppException holds the message meant for the user; printing it and returning 1
            // ends the run.
            Console.WriteLine(ex.Message);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// There is one file per plug-in UID and setting name in the working directory, and reads and
    /// writes build the same name, so a read gets the last write.
    /// </summary>
    static string SettingFile(IIBSPI plugin, string settingName) => $"{plugin.UID}.{settingName}.xml";

    static void SettingsAction(object sender, PluginSettingsEventArgs e)
    {
        string tFile = SettingFile(e.Plugin, e.SettingName);
        // Until a file exists, a read answers an empty string, which the tests show reads as
        // default settings.
        if (e.SettingAction == PluginSettingsEventArgs.enumSettingAction.ceWrite)
            File.WriteAllText(tFile, e.SettingValue);
        else
            e.SettingValue = File.Exists(tFile) ? File.ReadAllText(tFile) : "";
    }

    /// <summary>
    /// The PropertyGrid edits sender in place; the tests show that EditSettings saves the edits
    /// only when a handler sets e.Cancel to false.
    /// </summary>
    static void PropertyGridSettings(object sender, CancelEventArgs e)
    {
        var oOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
        var oCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
        using (var oForm = new Form { Text = "Settings", AcceptButton = oOK, CancelButton = oCancel })
        {
            oForm.Controls.AddRange(new Control[] { new PropertyGrid { SelectedObject = sender, Dock = DockStyle.Fill }, oOK, oCancel });
            // Escape and the title-bar close both give Cancel, so only OK clears e.Cancel.
            e.Cancel = oForm.ShowDialog() != DialogResult.OK;
        }
    }
}
