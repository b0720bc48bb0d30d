/*
 * A plugin that adds "... from Sales" to the purchase order menu and fills the open transaction
 * with lines read from the vSalesBySupplier view. It asks the user for a date range, stores the
 * supplier and both dates in ViewParameters under the current session id, and then reads the view
 * through the same DB context. Settings come from the host through the SettingsAction event: they
 * are read lazily and cached in _Settings, and EditSettings shows them through
 * PropertyGridSettings and writes them back. The host must subscribe to SettingsAction before
 * reading SortOrder or Enabled or calling GetMenu, or those calls throw.
 */
using IBS_DAL;
using IBSPI;
using NORVORA;
using NORVORA.J2Errors;
using J2BasePI;
using J2BasePI.App_Library;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace J2_Populate_from_Sales_PI
{
public class PI : iJ2BasePI, IIBSPI, iJ2BaseSettingsPI, iPopulateTransactionLines
   {
   private CancelEventHandler PropertyGridSettingsEvent;
   private J2BasePI.PluginSettingsEventHandler SettingsActionEvent;
   private enumPluginSettingsType _enuSettingsType;
   private string _GetSuffixName;
   private ContextMenuStrip _ContextMenuStrip;
   /// <summary>
   /// Null until GetSettings or EditSettings fills it; after that it is reused and the host is not
   /// asked again.
   /// </summary>
   internal clsPluginSettings _Settings;
   public PI()
   {
      // Marks this plugin as a transaction-line populator. Settings stay null here and are loaded
      // on first use.
      enuSettingsType = enumPluginSettingsType.ePopulateTransactionLines;
      GetSuffixName = "";
      _ContextMenuStrip = null;
      _Settings = null;
   }

   /// <summary>
   /// Does nothing when the dialog is cancelled. Otherwise it checks the dates, stores the three
   /// view parameters, then adds one line per view row, ordered by transaction type and reference
   /// code. Lines are appended after any lines the transaction already holds.
   /// </summary>
   public void PopulateWithItems(Transaction2 oTransaction)
   {
      myAutoForm oFormData;
      IBS.ucDateRange oFormDateRange;
      string tSQLCode;
      List<vSalesBySupplier> lSales;
      oFormData = new myAutoForm();
      oFormData.Text = "Find Supplier Sales";
      oFormDateRange = new IBS.ucDateRange();
      oFormData.AddControl("Between:", oFormDateRange);
      if (oFormData.ShowDialog() == DialogResult.OK)
      {
         if (oFormDateRange.dtpDateRangeFrom.Value.IsNullOrEmpty())
         {
            throw new NORVORA.J2Errors.myAppException("Date From must have a value!");
         }

         // An empty end date becomes a far-future date, so the range runs open-ended from the
         // start date.
         if (oFormDateRange.dtpDateRangeTo.Value.IsNullOrEmpty())
         {
            oFormDateRange.dtpDateRangeTo.Value = new DateTime(2099, 12, 31);
         }

         // The check runs after the end date is filled in, so only two real dates are compared;
         // equal dates pass and give a single-day range.
         if (DateTime.Compare(oFormDateRange.dtpDateRangeFrom.Value, oFormDateRange.dtpDateRangeTo.Value) > 0)
         {
            throw new myAppException("Date from must be smaller than date to!");
         }

         // The MERGE upserts one row per session id, key and sub-key, so running it again updates
         // the value instead of adding a duplicate row, and each session keeps its own values.
         tSQLCode = @"MERGE INTO [ViewParameters] vp
                                    USING (SELECT @@spid as VPSPID, 'vSalesBySupplier' as VPKey, 'Supplier' as VPSubKey, {0} as VPValue) datum
                                    ON vp.VPSPID = datum.VPSPID AND vp.VPKey = datum.VPKey and vp.VPSubKey = datum.VPSubKey
                                    WHEN MATCHED THEN
                                        UPDATE SET vp.VPValue = datum.VPValue
                                    WHEN NOT MATCHED THEN
                                        INSERT (VPSPID, VPKey, VPSubKey, VPValue) VALUES (datum.VPSPID, datum.VPKey, datum.VPSubKey, datum.VPValue);";
         // DataContext.ExecuteCommand sends {0} as a command parameter. The supplier is taken from
         // the transaction header's THCSCode.
         oTransaction.DB.ExecuteCommand(tSQLCode, oTransaction.TransactionHeader.THCSCode);
         tSQLCode = @"MERGE INTO [ViewParameters] vp
                                    USING (SELECT @@spid as VPSPID, 'vSalesBySupplier' as VPKey, 'DateFrom' as VPSubKey, {0} as VPValue) datum
                                    ON vp.VPSPID = datum.VPSPID AND vp.VPKey = datum.VPKey and vp.VPSubKey = datum.VPSubKey
                                    WHEN MATCHED THEN
                                        UPDATE SET vp.VPValue = datum.VPValue
                                    WHEN NOT MATCHED THEN
                                        INSERT (VPSPID, VPKey, VPSubKey, VPValue) VALUES (datum.VPSPID, datum.VPKey, datum.VPSubKey, datum.VPValue);";
         oTransaction.DB.ExecuteCommand(tSQLCode, oFormDateRange.dtpDateRangeFrom.Value.SortableDateFormat());
         tSQLCode = @"MERGE INTO [ViewParameters] vp
                                    USING (SELECT @@spid as VPSPID, 'vSalesBySupplier' as VPKey, 'DateTo' as VPSubKey, {0} as VPValue) datum
                                    ON vp.VPSPID = datum.VPSPID AND vp.VPKey = datum.VPKey and vp.VPSubKey = datum.VPSubKey
                                    WHEN MATCHED THEN
                                        UPDATE SET vp.VPValue = datum.VPValue
                                    WHEN NOT MATCHED THEN
                                        INSERT (VPSPID, VPKey, VPSubKey, VPValue) VALUES (datum.VPSPID, datum.VPKey, datum.VPSubKey, datum.VPValue);";
         oTransaction.DB.ExecuteCommand(tSQLCode, oFormDateRange.dtpDateRangeTo.Value.SortableDateFormat());
         // Runs only after all three parameters are written, on the same DB context, so the view
         // is read with this dialog's supplier and dates.
         lSales = (from s in oTransaction.DB.vSalesBySuppliers
                   orderby s.TLTranType, s.TLRefCode
                   select s).ToList();
         foreach (var iSales in lSales)
         {
            Item oTransactionLine;
            oTransactionLine = oTransaction.TransactionLines.AddNew();
            // The numeric transaction type is converted to its string form for the line's Type.
            oTransactionLine.Type = iSales.TLTranType.Value.ToString();
            oTransactionLine.Code = iSales.TLRefCode;
            oTransactionLine.Qty = iSales.TLSalesQty.Value;
         }
      }
   }

   /// <summary>
   /// Returns the menu caption for a ledger and sub-ledger, with an empty string meaning no entry.
   /// For example, Purchase with Orders gives "... from Sales", while Sales with Orders gives "".
   /// Unlisted combinations throw NotImplementedException.
   /// </summary>
   public string GetMenu(enumLedger Ledger, enumSubLedger SubLedger)
   {
      string tMenu;
      tMenu = "";
      // Loads settings first, so a missing SettingsAction handler or missing stored settings
      // throws here even when the caption would be empty.
      GetSettings();
      switch (Ledger)
      {
            case IBS_DAL.enumLedger.Sales:
                {
                  switch (SubLedger)
                  {
                        case IBS_DAL.enumSubLedger.Transactions:
                        case IBS_DAL.enumSubLedger.Deliveries:
                        case IBS_DAL.enumSubLedger.Orders:
                           {
                              break;
                           }

                        default:
                           {
                              throw new NotImplementedException(string.Format("Sub-Ledger '{0}' is not yet implemented!", Enum.GetName(typeof(IBS_DAL.enumSubLedger), SubLedger)));
                           }
                  }
                  break;
                   }
            case IBS_DAL.enumLedger.Purchase:
                {
                  switch (SubLedger)
                  {
                        case IBS_DAL.enumSubLedger.Transactions:
                        case IBS_DAL.enumSubLedger.Deliveries:
                        {
                              break;
                        }
                        case IBS_DAL.enumSubLedger.Orders:
                        {
                           tMenu = "... from Sales";
                              break;
                        }

                        default:
                           {
                              throw new NotImplementedException(string.Format("Sub-Ledger '{0}' is not yet implemented!", Enum.GetName(typeof(IBS_DAL.enumSubLedger), SubLedger)));
                           }
                  }
                  break;
                   }

            default:
                {
                  throw new NotImplementedException(string.Format("Ledger '{0}' is not yet implemented!", Enum.GetName(typeof(IBS_DAL.enumLedger), Ledger)));
                   }
      }

      return tMenu;
   }

   #region " ISettings "

   public event CancelEventHandler PropertyGridSettings
   {
      add
      {
         PropertyGridSettingsEvent += value;
      }

      remove
      {
         PropertyGridSettingsEvent -= value;
      }
   }

   public event J2BasePI.PluginSettingsEventHandler SettingsAction
   {
      add
      {
         SettingsActionEvent += value;
      }

      remove
      {
         SettingsActionEvent -= value;
      }
   }

   public enumPluginSettingsType enuSettingsType
   {
      get
      {
         return _enuSettingsType;
      }
      set
      {
         _enuSettingsType = value;
      }
   }

   public string GetSuffixName
   {
      get
      {
         return _GetSuffixName;
      }
      set
      {
         _GetSuffixName = value;
      }
   }

   /// <summary>
   /// Throws when no handler is attached, because every settings read and write goes through the
   /// host. The host answers a read by setting SettingValue on the same args object.
   /// </summary>
   internal void RaiseSettingAction(ref PluginSettingsEventArgs e)
   {
      if (SettingsActionEvent != null)
      {
         SettingsActionEvent?.Invoke(this, e);
      }
      else
      {
         throw new Exception("Event 'SettingsAction' is not handled!");
      }
   }

   /// <summary>
   /// Reads the stored XML, shows it for editing, and saves only when a handler accepts. When the
   /// host returns null it silently does nothing, unlike GetSettings, which throws.
   /// </summary>
   public void EditSettings()
   {
      clsPluginSettings oSettings;
      PluginSettingsEventArgs oE;
      oE = new PluginSettingsEventArgs() { SettingAction = PluginSettingsEventArgs.enumSettingAction.ceRead, Plugin = this, SettingName = "General" };
      RaiseSettingAction(ref oE);
      if (oE.SettingValue != null)
      {
         oSettings = clsPluginSettings.DeserializeFromXML(oE.SettingValue);
         // Cancel starts as true, so with no PropertyGridSettings handler, or a handler that
         // leaves it true, nothing is saved. The settings object is passed as the event's sender.
         var oCancel = new CancelEventArgs() { Cancel = true };
         PropertyGridSettingsEvent?.Invoke(oSettings, oCancel);
         if (oCancel.Cancel == false)
         {
            // Reuses the read's args object with the action switched to ceWrite, so the write uses
            // the same plugin and setting name "General".
            oE.SettingValue = oSettings.SerializeToXML();
            oE.SettingAction = PluginSettingsEventArgs.enumSettingAction.ceWrite;
            RaiseSettingAction(ref oE);
            // The cache is replaced only after the write has been raised, so later SortOrder and
            // Enabled reads reflect the saved values.
            _Settings = oSettings;
         }
      }
   }
   #endregion " ISettings "

   #region " About "

   string IIBSPI.Name => AboutFullName;

   /// <summary>
   /// Triggers a settings load on first access, so it throws if the host cannot supply settings.
   /// </summary>
   public byte SortOrder
   {
      get
      {
         GetSettings();
         return _Settings.SortOrder;
      }
   }

   public bool Enabled
   {
      get
      {
         GetSettings();
         return _Settings.Enabled;
      }
   }

   public string AboutAuthor => "NORVORA Limited Development Team";
   public string AboutCopyright => "© NORVORA Limited";
   public string AboutDescription => "NORVORA Software Populate Transaction Lines";

   public string AboutFullName => "NORVORA Software Populate Transaction Lines";

   public DateTime AboutDate => Assembly.GetExecutingAssembly().LastWriteTime();

   public Version AboutVersion => Assembly.GetExecutingAssembly().AssemblyVersion();

   public string DLLFile => new FileInfo(Assembly.GetExecutingAssembly().Location).FullName;

   public ContextMenuStrip ContextMenuStrip
   {
      get
      {
         return _ContextMenuStrip;
      }
   }
   public string ToolTipText => AboutDescription;
   /// <summary>
   /// A fixed value, so every instance and call reports the same identifier.
   /// </summary>
   public Guid UID => Guid.Parse("7218868d-7226-4bd0-81bb-5d61a852e843");
   public Image Logo => J2_Populate_from_Sales_PI.My.Resources.Resources.Populate_Transaction_Lines_PI;
   #endregion " About "

   #region " Helpers "

   /// <summary>
   /// Asks the host only while the cache is empty, so once a load succeeds later calls cost
   /// nothing. A null value throws, but an empty string gives default settings through
   /// DeserializeFromXML.
   /// </summary>
   private void GetSettings()
   {
      PluginSettingsEventArgs oE;
      if (_Settings == null)
      {
         oE = new PluginSettingsEventArgs() { SettingAction = PluginSettingsEventArgs.enumSettingAction.ceRead, Plugin = this, SettingName = "General" };
         RaiseSettingAction(ref oE);
         if (oE.SettingValue != null)
         {
            _Settings = clsPluginSettings.DeserializeFromXML(oE.SettingValue);
         }
         else
         {
            throw new Exception("Could not get Settigns for this Plugin!");
         }
      }
   }
   #endregion " Helpers "
   }
}
