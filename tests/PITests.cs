/*
 * Checks the plug-in's menu captions, its filling of order lines through the date dialog, and its
 * settings round trip. xUnit builds a new PITests for each test, so the store and the sales start
 * fresh every time. Populate drives the modal dialog from a Windows Forms timer, and Lines renders
 * what the plug-in added.
 */
using IBS;
using IBS_DAL;
using IBSPI;
using J2_Populate_from_Sales_PI;
using J2BasePI;
using J2BasePI.App_Library;
using NORVORA.J2Errors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Tests PI as the IBS program joins it: its settings events answered from _Stored, an order of
// supplier SUP1 on a data context filled with sales, and the date dialog answered by a timer.
public class PITests
{
    private readonly PI _Plugin = new PI();
    private readonly Transaction2 _Order = new Transaction2();
    /// <summary>
    /// Holds every setting at once, since the handler ignores SettingName; an empty string reads as
    /// defaults, and null makes the plug-in throw.
    /// </summary>
    private string _Stored = "";

    public PITests()
    {
        _Plugin.SettingsAction += (sender, e) =>
        {
            if (e.SettingAction == PluginSettingsEventArgs.enumSettingAction.ceWrite) _Stored = e.SettingValue;
            else e.SettingValue = _Stored;
        };
        _Order.TransactionHeader.THCSCode = "SUP1";
        // SUP1's sales cover the range cases: one before and one after the tested range, one on
        // each of its ends, an S-type line, and repeats of A100 and B200 to sum. SUP2 has a single
        // sale inside the range.
        foreach (string tSale in new[] { "2025-12-31 SUP1 I A100 20", "2026-01-05 SUP1 I B200 2", "2026-01-10 SUP1 I A100 3",
                                         "2026-01-10 SUP2 I A100 7", "2026-01-20 SUP1 S A050 1", "2026-01-31 SUP1 I B200 4",
                                         "2026-02-15 SUP1 I A100 10" })
        {
            string[] aField = tSale.Split(' ');
            _Order.DB.SalesLines.Add(new SalesLine { Date = Date(aField[0]), Supplier = aField[1], Type = aField[2][0], Code = aField[3], Qty = decimal.Parse(aField[4]) });
        }
    }

    /// <summary>
    /// null stands for an empty picker, since ucDatePicker reads DateTime.MinValue as unticked.
    /// </summary>
    private static DateTime Date(string value) => value == null ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture);

    /// <summary>
    /// Goes depth-first, each control before its own children, because the date range sits inside
    /// the dialog's panel rather than directly on the form.
    /// </summary>
    private static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

    // Calls PopulateWithItems, and while its dialog is open sets the dates (null leaves one empty) and presses OK or Cancel.
    private string Populate(string from, string to, bool ok = true)
    {
        // PopulateWithItems blocks in a modal dialog, so the dates are set from this timer's Tick,
        // which runs on the test thread inside the dialog's message loop.
        using (var oTimer = new Timer { Interval = 50 })
        {
            oTimer.Tick += (sender, e) =>
            {
                var oForm = Application.OpenForms.OfType<myAutoForm>().FirstOrDefault();
                // Ticks that come before the dialog opens do nothing and wait for the next one.
                if (oForm == null) return;
                oTimer.Stop();
                var oRange = All(oForm).OfType<ucDateRange>().Single();
                oRange.dtpDateRangeFrom.Value = Date(from);
                oRange.dtpDateRangeTo.Value = Date(to);
                (ok ? oForm.AcceptButton : oForm.CancelButton).PerformClick();
            };
            // Started before the call, because the call returns only after the dialog closes.
            oTimer.Start();
            ((iPopulateTransactionLines)_Plugin).PopulateWithItems(_Order);
        }
        return Lines();
    }

    private string Lines() => string.Join(", ", _Order.TransactionLines.Select(l => $"{l.Type} {l.Code} {l.Qty}"));

    [Fact]
    public void GetMenu_OffersFromSalesOnPurchaseOrders()
    {
        Assert.Equal("... from Sales", _Plugin.GetMenu(enumLedger.Purchase, enumSubLedger.Orders));
    }

    [Fact]
    public void GetMenu_IsEmptyForTheOtherSubLedgersAndThrowsForUnknownOnes()
    {
        foreach (enumSubLedger eSubLedger in Enum.GetValues(typeof(enumSubLedger)))
            Assert.Equal("", _Plugin.GetMenu(enumLedger.Sales, eSubLedger));
        Assert.Equal("", _Plugin.GetMenu(enumLedger.Purchase, enumSubLedger.Transactions));
        Assert.Equal("", _Plugin.GetMenu(enumLedger.Purchase, enumSubLedger.Deliveries));
        Assert.Throws<NotImplementedException>(() => _Plugin.GetMenu((enumLedger)9, enumSubLedger.Orders));
        Assert.Throws<NotImplementedException>(() => _Plugin.GetMenu(enumLedger.Sales, (enumSubLedger)9));
        Assert.Throws<NotImplementedException>(() => _Plugin.GetMenu(enumLedger.Purchase, (enumSubLedger)9));
    }

    [Fact]
    public void PopulateWithItems_AddsTheSuppliersSalesInTheRangeSummedPerItem()
    {
        // Both ends of the range count: B200's 2 on the first day and 4 on the last sum to 6.
        // A100's 20 before the range, its 10 after it, and SUP2's 7 are left out.
        Assert.Equal("I A100 3, I B200 6, S A050 1", Populate("2026-01-05", "2026-01-31"));
    }

    [Fact]
    public void PopulateWithItems_ReachesTo2099WhenToIsEmpty()
    {
        // Only sales from the From day onward count: the S line on that day, B200's 4 and A100's
        // later 10; the earlier sales drop out.
        Assert.Equal("I A100 10, I B200 4, S A050 1", Populate("2026-01-20", null));
    }

    [Theory]
    [InlineData(null, "2026-01-31", "Date From must have a value!")]
    [InlineData("2026-02-01", "2026-01-31", "Date from must be smaller than date to!")]
    public void PopulateWithItems_RefusesABadRangeAndAddsNoLine(string from, string to, string message)
    {
        Assert.Equal(message, Assert.Throws<myAppException>(() => Populate(from, to)).Message);
        // The throw comes before any line is added.
        Assert.Equal("", Lines());
    }

    [Fact]
    public void PopulateWithItems_CancelAddsNoLine()
    {
        Assert.Equal("", Populate("2026-01-05", "2026-01-31", ok: false));
    }

    [Fact]
    public void EditSettings_OKWritesBackTheEditedSettings()
    {
        // Clearing e.Cancel is needed, because the next test shows the event arrives with Cancel
        // set to true.
        _Plugin.PropertyGridSettings += (sender, e) => { ((clsPluginSettings)sender).SortOrder = 5; e.Cancel = false; };
        Assert.Equal(100, _Plugin.SortOrder);
        _Plugin.EditSettings();
        Assert.Contains("<SortOrder>5</SortOrder>", _Stored);
        Assert.Equal(5, _Plugin.SortOrder);
    }

    [Fact]
    public void EditSettings_CancelWritesNothing()
    {
        // e.Cancel is left as it arrives, which counts as a cancel, so nothing is written.
        _Plugin.PropertyGridSettings += (sender, e) => ((clsPluginSettings)sender).SortOrder = 5;
        _Plugin.EditSettings();
        Assert.Equal("", _Stored);
    }

    [Fact]
    public void EnabledAndSortOrder_ComeFromTheStoredSettings()
    {
        _Stored = new clsPluginSettings { Enabled = false, SortOrder = 7 }.SerializeToXML();
        Assert.False(_Plugin.Enabled);
        Assert.Equal(7, _Plugin.SortOrder);
    }

    [Fact]
    public void EnabledAndSortOrder_DefaultFromAnEmptySetting()
    {
        Assert.True(_Plugin.Enabled);
        Assert.Equal(100, _Plugin.SortOrder);
    }

    [Fact]
    public void Settings_ThrowWhenTheProgramDoesNotAnswer()
    {
        // A PI with no SettingsAction handler throws a plain Exception on its first settings read;
        // a handler that answers null gives the second message.
        Assert.Equal("Event 'SettingsAction' is not handled!", Assert.Throws<Exception>(() => new PI().Enabled).Message);
        _Stored = null;
        Assert.Equal("Could not get Settigns for this Plugin!", Assert.Throws<Exception>(() => _Plugin.SortOrder).Message);
    }

    [Fact]
    public void About_NameIsTheFullNameAndTheLogoLoads()
    {
        IIBSPI oListed = _Plugin;
        Assert.Equal(_Plugin.AboutFullName, oListed.Name);
        Assert.True(oListed.Logo.Width > 0);
    }
}
