/*
 * Holds the plugin's options and turns them into an XML string and back with XmlSerializer. The
 * host stores that string. DeserializeFromXML rebuilds the object and falls back to constructor
 * defaults when the string is empty, and SerializeToXML produces the string to store. The
 * constructor values and the DefaultValue attributes must agree: XmlSerializer leaves out
 * properties that equal their DefaultValue, and an element left out of the XML then keeps whatever
 * the constructor set.
 */
using IBSPI;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace J2_Populate_from_Sales_PI
{
    public class clsPluginSettings
    {
        private bool _Enabled;

        private byte _SortOrder;

        private bool _ShowInSalesTransactions;

        private bool _ShowInSalesDeliveryTransactions;

        private bool _ShowInSalesOrderTransactions;

        private bool _ShowInPurchaseTransactions;

        private bool _ShowInPurchaseDeliveryTransactions;

        private bool _ShowInPurchaseOrderTransactions;

        /// <summary>
        /// Gives each option the value its DefaultValue attribute names. Deserialization starts
        /// from a new object, so any element missing from stored XML keeps these values.
        /// </summary>
        public clsPluginSettings()
        {
            Enabled = true;
            SortOrder = 100;
            ShowInSalesTransactions = false;
            ShowInSalesDeliveryTransactions = false;
            ShowInSalesOrderTransactions = false;
            ShowInPurchaseTransactions = false;
            ShowInPurchaseDeliveryTransactions = false;
            ShowInPurchaseOrderTransactions = true;
        }

        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        /// <summary>
        /// Being a byte, the order only spans 0 to 255. The cast makes the attribute's value a
        /// byte, so it compares equal to the property's value and a value of 100 is left out of the
        /// XML.
        /// </summary>
        [DefaultValue((byte)100)]
        public byte SortOrder
        {
            get
            {
                return _SortOrder;
            }
            set
            {
                _SortOrder = value;
            }
        }

        /// <summary>
        /// ReadOnly(true) lets a property grid show this flag but not edit it. The other sales and
        /// purchase flags work the same way, so the purchase-order flag is the only one a user can
        /// change.
        /// </summary>
        [DefaultValue(false)]
        [ReadOnly(true)]
        public bool ShowInSalesTransactions
        {
            get
            {
                return _ShowInSalesTransactions;
            }
            set
            {
                _ShowInSalesTransactions = value;
            }
        }

        [DefaultValue(false)]
        [ReadOnly(true)]
        public bool ShowInSalesDeliveryTransactions
        {
            get
            {
                return _ShowInSalesDeliveryTransactions;
            }
            set
            {
                _ShowInSalesDeliveryTransactions = value;
            }
        }

        [DefaultValue(false)]
        [ReadOnly(true)]
        public bool ShowInSalesOrderTransactions
        {
            get
            {
                return _ShowInSalesOrderTransactions;
            }
            set
            {
                _ShowInSalesOrderTransactions = value;
            }
        }

        [DefaultValue(false)]
        [ReadOnly(true)]
        public bool ShowInPurchaseTransactions
        {
            get
            {
                return _ShowInPurchaseTransactions;
            }
            set
            {
                _ShowInPurchaseTransactions = value;
            }
        }

        [DefaultValue(false)]
        [ReadOnly(true)]
        public bool ShowInPurchaseDeliveryTransactions
        {
            get
            {
                return _ShowInPurchaseDeliveryTransactions;
            }
            set
            {
                _ShowInPurchaseDeliveryTransactions = value;
            }
        }

        [DefaultValue(true)]
        public bool ShowInPurchaseOrderTransactions
        {
            get
            {
                return _ShowInPurchaseOrderTransactions;
            }
            set
            {
                _ShowInPurchaseOrderTransactions = value;
            }
        }

        /// <summary>
        /// An empty string returns a fresh default object rather than raising a parse error, while
        /// null fails inside GetBytes. ASCII encoding writes one byte per character and turns
        /// non-ASCII characters into question marks, so the string length equals the number of
        /// bytes written.
        /// </summary>
        public static clsPluginSettings DeserializeFromXML(string XMLString)
        {
            clsPluginSettings oSettings;
            XmlSerializer XML = new XmlSerializer(typeof(clsPluginSettings));
            using (MemoryStream oMemoryStream = new MemoryStream())
            {
                oMemoryStream.Write(Encoding.ASCII.GetBytes(XMLString), 0, XMLString.Length);
                // Rewinds the stream because Deserialize reads from the current position, which is
                // at the end of the data just written.
                oMemoryStream.Seek(0L, SeekOrigin.Begin);
                oSettings = (oMemoryStream.Length > 0L) ? ((clsPluginSettings)XML.Deserialize(oMemoryStream)) : (new clsPluginSettings());
                oMemoryStream.Close();
            }
            return oSettings;
        }

        /// <summary>
        /// Returns the XML text, or an empty string if serialization throws; after Debugger.Break
        /// the error goes no further. It serializes with GetType, so a derived instance is written
        /// with its own type.
        /// </summary>
        public string SerializeToXML()
        {
            string tXML = "";
            try
            {
                XmlSerializer XML = new XmlSerializer(GetType());
                using (MemoryStream oMemoryStream = new MemoryStream())
                {
                    XML.Serialize(oMemoryStream, this);
                    // Rewinds so the reader starts at the first byte. The reader consumes any
                    // leading byte-order mark instead of returning it.
                    oMemoryStream.Seek(0L, SeekOrigin.Begin);
                    tXML = new StreamReader(oMemoryStream, Encoding.UTF8).ReadToEnd();
                    oMemoryStream.Close();
                }
            }
            catch (System.Exception)
            {
                Debugger.Break();
            }

            return tXML;
        }
    }
} // End Namespace J2_Populate_from_Sales_PI
