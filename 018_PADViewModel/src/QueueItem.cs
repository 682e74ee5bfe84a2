/*
 * Wraps one queued service message and reads display values from its XML body. The body is parsed
 * on first use and cached, and the barcode, equipment type and timecard properties all query that
 * cached document. Time parses the raw timestamp string on each read.
 */
namespace PADViewModel
{
    using ZenveTo.ServiceUtils;
    using System;
    using System.Linq;
    using System.Xml.Linq;

    public class QueueItem
    {
        public IServiceData CurrentServiceDataItem { get; set; }

        public bool IsChecked { get; set; }

        private XDocument bodyDocument = null;
        public XDocument BodyDocument
        {
            get {
                    // The body is parsed once, keeping whitespace, and setting Body later does not
                    // refresh the cached document. A null or malformed Body makes Parse throw
                    // here, and only TimecardMessage catches that.
                    this.bodyDocument = this.bodyDocument ?? XDocument.Parse(this.Body, LoadOptions.PreserveWhitespace);
                
                return this.bodyDocument;
            }
        }

    public string SourceBarcode
        {
            get {

                // The container is matched by a plain name, so it must have no namespace. The
                // BARCODE child is matched by local name at any depth and in any namespace.
                var descendants = this.BodyDocument.Descendants("AT_ASSIGN_CONTENT_DETAILS");
                if (descendants != null)
                {
                    var element = from item in descendants.Descendants()
                                  where item.Name.LocalName.Equals("BARCODE")
                                  select item;
                    // The first BARCODE in document order wins, and with none the result is an
                    // empty string.
                    var barcodeElement = element.FirstOrDefault();
                    if (barcodeElement != null)
                        return barcodeElement.Value;
                }
                return string.Empty;
            }
        }

        public string ReferenceType
        {
            get
            {
                string value = string.Empty;
                var element = from item in this.BodyDocument.Descendants("AT_ASSIGN_CONTENT_DETAILS").Descendants()
                              where item.Name.LocalName.Equals("ENTITY_CATEGORY_CODE")
                              select item;
                var entityCategory = element.FirstOrDefault();
                if (entityCategory != null)
                {
                    // Codes are matched case-sensitively, so DEHU gives Dehumidifier while dehu is
                    // returned unchanged. With no ENTITY_CATEGORY_CODE element the value stays
                    // empty.
                    switch (entityCategory.Value)
                    {
                        case "AMVR" :
                            value = "Air Mover";
                            break;
                        case "DEHU":
                            value = "Dehumidifier";
                            break;
                        case "PRNTR":
                            value = "Printer";
                            break;
                        case "VHCL":
                            value = "Vehicle";
                            break;
                        case "CNTR":
                            value = "Container";
                            break;
                        case "SEDAN":
                            value = "Sedan";
                            break;
                        case "CLNWND":
                            value = "Cleaning Wand";
                            break;
                        case "OTHR":
                            value = "Other Equipment";
                            break;
                        default:
                            value = entityCategory.Value;
                            break;

                    }
                }
                return value;
            }
        }

        public string TimecardMessage
        {
            get {
                try
                {
                    var descendants = BodyDocument.Descendants();
                    string employee = string.Empty;
                    string utype = string.Empty;
                    // Every element is checked against all three names, so later matches overwrite
                    // earlier ones. A wtype element replaces the employee text and sets the type
                    // to Work Order.
                    foreach (var item in descendants)
                    {
                        if (item.Name.LocalName.Equals("unm", StringComparison.InvariantCultureIgnoreCase))
                            employee = item.Value;  
                                if (item.Name.LocalName.Equals("utype", StringComparison.InvariantCultureIgnoreCase))
                                    utype = item.Value;
                                if (item.Name.LocalName.Equals("wtype", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    employee = item.Value;
                                    utype = "Work Order";
                                }
                    }
                    // With nothing found the result is a single space; unm A1 with utype In gives
                    // "A1 In".
                    return string.Format("{0} {1}", employee, utype);
                }
                catch
                {
                    // Any failure, including an unparseable body, yields an empty string instead
                    // of an exception.
                    return string.Empty;
                }
            }
            
            }
        public string Header { get; set; }

        public string Body { get; set; }

        public string Footer { get; set; }

        public string TimeStamp { get; set; }

        public DateTime Time
        {
            // Parsed on every read with the current culture, so an empty or unparseable TimeStamp
            // throws.
            get { return DateTime.Parse(this.TimeStamp); }
        }       
    }
}
