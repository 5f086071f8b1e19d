// Stand-in for a processor's design-time plug-in, which ships with each processor and can't be had
// here: instead of asking the user in a dialog, it copies the design-time params it is given into
// the processor's runtime params.
using System.Xml;
using SelsaRo.AIF.MOM.MOMChannelProcessor;

namespace Stubs
{
    public class StubChannelProcessorConfig : IChannelProcessorConfig
    {
        public string Configure(string sChannelID, string sDesigntimeArg)
        {
            return Modify(sChannelID, sDesigntimeArg, "<processor><runtimeParameters></runtimeParameters></processor>");
        }

        // Each design-time param replaces the runtime param of the same name, or is added.
        public string Modify(string sChannelID, string sDesigntimeArg, string sRuntimeArg)
        {
            XmlDocument runtime = new XmlDocument();
            runtime.LoadXml(sRuntimeArg);
            XmlNode runtimeParams = runtime.SelectSingleNode("/processor/runtimeParameters");
            if (sDesigntimeArg != null && sDesigntimeArg.Length > 0)
            {
                XmlDocument designtime = new XmlDocument();
                designtime.LoadXml(sDesigntimeArg);
                foreach (XmlElement param in designtime.SelectNodes("/processor/designtimeParameters/param"))
                {
                    XmlNode copy = runtime.ImportNode(param, true);
                    XmlNode old = FindParam(runtimeParams, param.GetAttribute("name"));
                    if (old != null)
                    {
                        runtimeParams.ReplaceChild(copy, old);
                    }
                    else
                    {
                        runtimeParams.AppendChild(copy);
                    }
                }
            }
            return runtime.OuterXml;
        }

        private static XmlNode FindParam(XmlNode runtimeParams, string sName)
        {
            foreach (XmlNode node in runtimeParams.ChildNodes)
            {
                XmlElement param = node as XmlElement;
                if (param != null && param.Name == "param" && param.GetAttribute("name") == sName)
                {
                    return param;
                }
            }
            return null;
        }
    }
}
