/*
 * The string form in which headers, bodies and replies travel to and from the master service: the
 * XML of a DataTable or DataSet. A DataTable that belongs to no DataSet is written under a
 * <DocumentElement> root, as DataTable.WriteXml does. GetDataSet reads the text back into a new
 * DataSet; text written without its schema comes back with string columns.
 */
using System.Data;
using System.IO;

namespace ZenveTo.ServiceUtils
{
    /// <summary>
    /// Converts a DataTable or DataSet to the XML string sent to the server, and such a string back to a DataSet.
    /// </summary>
    public class DataString
    {
        private readonly string _data;

        #region Constructors

        /// <summary>
        /// Wraps text that already is in the serialised form.
        /// </summary>
        /// <param name="data"></param>
        public DataString(string data)
        {
            _data = data ?? string.Empty;
        }

        /// <summary>
        /// Serialises a DataTable, with or without its schema.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="mode"></param>
        public DataString(DataTable table, XmlWriteMode mode)
        {
            using (StringWriter writer = new StringWriter())
            {
                table.WriteXml(writer, mode);
                _data = writer.ToString();
            }
        }

        /// <summary>
        /// Serialises every table of a DataSet, with or without its schema.
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="mode"></param>
        public DataString(DataSet dataSet, XmlWriteMode mode)
        {
            using (StringWriter writer = new StringWriter())
            {
                dataSet.WriteXml(writer, mode);
                _data = writer.ToString();
            }
        }

        #endregion Constructors

        /// <summary>
        /// Reads the text into a new DataSet; text that is not XML throws.
        /// </summary>
        /// <returns></returns>
        public DataSet GetDataSet()
        {
            DataSet ds = new DataSet();
            using (StringReader reader = new StringReader(_data))
            {
                ds.ReadXml(reader);
            }
            return ds;
        }

        /// <summary>
        /// The serialised text.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _data;
        }
    }
}
