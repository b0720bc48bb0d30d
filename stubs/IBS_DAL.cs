// Stand-in for IBS_DAL, the IBS program's data layer (LINQ to SQL on SQL Server), which can't be had:
// only what the plug-in and the example host use. Its data context keeps the tables in memory and
// carries out the SQL that the plug-in sends.
using NORVORA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace IBS_DAL
{
    public enum enumLedger { Sales, Purchase }

    public enum enumSubLedger { Transactions, Deliveries, Orders }

    public class Item
    {
        public string Type { get; set; }
        public string Code { get; set; }
        public decimal Qty { get; set; }
    }

    public class TransactionHeader
    {
        public string THCSCode { get; set; }
    }

    public class Transaction2
    {
        public IBSDataContext DB { get; } = new IBSDataContext();
        public TransactionHeader TransactionHeader { get; } = new TransactionHeader();
        public BindingList<Item> TransactionLines { get; } = new BindingList<Item>();
    }

    public class vSalesBySupplier
    {
        public char? TLTranType { get; set; }
        public string TLRefCode { get; set; }
        public decimal? TLSalesQty { get; set; }
    }

    public class ViewParameter
    {
        public int VPSPID { get; set; }
        public string VPKey { get; set; }
        public string VPSubKey { get; set; }
        public string VPValue { get; set; }
    }

    public class SalesLine
    {
        public DateTime Date { get; set; }
        public string Supplier { get; set; }
        public char Type { get; set; }
        public string Code { get; set; }
        public decimal Qty { get; set; }
    }

    public class IBSDataContext
    {
        public int SPID { get; } = 1;
        public List<ViewParameter> ViewParameters { get; } = new List<ViewParameter>();
        public List<SalesLine> SalesLines { get; } = new List<SalesLine>();

        // The MERGE into [ViewParameters]: the row of this connection, key and sub-key gets {0} as its value.
        public int ExecuteCommand(string command, params object[] parameters)
        {
            // LINQ to SQL's DataContext.ExecuteCommand sends the whole command to the server, but
            // this reads only the quoted key and sub-key from the text and uses only
            // parameters[0]. Any other SQL still writes a row, and a pattern that doesn't match
            // gives an empty key.
            string tKey = Regex.Match(command, @"'(\w+)' as VPKey").Groups[1].Value;
            string tSubKey = Regex.Match(command, @"'(\w+)' as VPSubKey").Groups[1].Value;
            var oRow = Row(tKey, tSubKey);
            if (oRow == null)
            {
                oRow = new ViewParameter { VPSPID = SPID, VPKey = tKey, VPSubKey = tSubKey };
                ViewParameters.Add(oRow);
            }
            oRow.VPValue = Convert.ToString(parameters[0]);
            return 1;
        }

        // The view: the sales of the parameters' supplier from DateFrom to DateTo, summed per type and item.
        public IQueryable<vSalesBySupplier> vSalesBySuppliers
        {
            get
            {
                string tSupplier = Parameter("Supplier"), tFrom = Parameter("DateFrom"), tTo = Parameter("DateTo");
                return (from s in SalesLines
                        let tDate = s.Date.SortableDateFormat()
                        where s.Supplier == tSupplier && string.CompareOrdinal(tDate, tFrom) >= 0 && string.CompareOrdinal(tDate, tTo) <= 0
                        group s by new { s.Type, s.Code } into g
                        select new vSalesBySupplier { TLTranType = g.Key.Type, TLRefCode = g.Key.Code, TLSalesQty = g.Sum(s => s.Qty) }).AsQueryable();
            }
        }

        private string Parameter(string subKey) => Row("vSalesBySupplier", subKey)?.VPValue;

        private ViewParameter Row(string key, string subKey) =>
            ViewParameters.SingleOrDefault(p => p.VPSPID == SPID && p.VPKey == key && p.VPSubKey == subKey);
    }
}
