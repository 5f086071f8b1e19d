// Stand-in for the integration portal, which the host program hands in and which can't be had
// here: it serves processor types and processors from a data file (see portal.xml) instead of the
// portal's server.
using System;
using System.Collections;
using System.Data;
using SelsaRo.AIF.MOM.MOMIntegrationPortal;

namespace Stubs
{
    public class StubIntegrationPortal : IMOMIntegrationPortalForClient
    {
        private DataSet data;
        private string loadError;
        private Hashtable errors = new Hashtable();

        public StubIntegrationPortal(string dataFile)
        {
            DataSet ds = new DataSet("portal");
            DataTable types = ds.Tables.Add("ProcessorType");
            types.Columns.Add("ID", typeof(int));
            types.Columns.Add("ProcessorTypeName", typeof(string));
            DataTable processors = ds.Tables.Add("Processor");
            processors.Columns.Add("ID", typeof(string));
            processors.Columns.Add("ProcessorTypeID", typeof(int));
            processors.Columns.Add("ProcessorName", typeof(string));
            processors.Columns.Add("DesigntimeInvokingInfo", typeof(string));
            processors.Columns.Add("DesigntimeArgs", typeof(string));
            try
            {
                ds.ReadXml(dataFile, XmlReadMode.IgnoreSchema);
                data = ds;
            }
            catch (Exception ex)
            {
                loadError = ex.Message;
            }
        }

        public DataSet GetChannelProcessorTypes()
        {
            return Select("GetChannelProcessorTypes", "ProcessorType", "ID", null);
        }

        public DataSet GetChannelProcessors(int iProcessorTypeID)
        {
            return Select("GetChannelProcessors", "Processor", "ProcessorTypeID", iProcessorTypeID);
        }

        public DataSet GetChannelProcessor(string sProcessorID)
        {
            return Select("GetChannelProcessor", "Processor", "ID", sProcessorID);
        }

        public string GetError(string methodName)
        {
            return errors[methodName] as string;
        }

        // The rows of one table whose column equals the value (all rows for a null value), in a
        // DataSet of their own.
        private DataSet Select(string methodName, string tableName, string columnName, object value)
        {
            if (data == null)
            {
                errors[methodName] = loadError;
                return null;
            }
            DataTable table = data.Tables[tableName];
            DataTable result = table.Clone();
            foreach (DataRow row in table.Rows)
            {
                if (value == null || value.Equals(row[columnName]))
                {
                    result.ImportRow(row);
                }
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(result);
            return ds;
        }
    }
}
