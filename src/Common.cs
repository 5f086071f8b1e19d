/*
 * Attaches data to Windows Forms tree nodes, turns DataTable rows into Hashtables, and builds the
 * XML runtime parameters for channel processor plug-ins. The two plug-in methods first parse an
 * XML description whose root has a type attribute. For DOTNET they load an assembly from the
 * plug-in folder and call IChannelProcessorConfig; for COM they create an object by ProgID and
 * call it late-bound. They then write the processor's id and name onto the returned processor
 * element and set enabled="true". Both report problems only through the sError out parameter and
 * fall back to a default or to the runtime XML they were given, so a caller must check sError
 * rather than the return value. The static sPlugInDir supplies the base folder for the assembly
 * path and starts empty.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;
using SelsaRo.AIF.MOM.MOMChannelProcessor;
using SelsaRo.AIF.MOM.MOMChannelProcessor.Services;
using System.Data;
using System.Collections;

namespace SelsaRo.AIF.MOM.ChannelProcessorsConfiguration
{
    /// <summary>
    /// Kind of a tree node, stored in TreeNodeTagInfo.NodeType; nothing in this file branches on
    /// it.
    /// </summary>
    public enum TreeNodeType
    {
        ChannelProcessorType,
        ChannelProcessor
    }


    /// <summary>
    /// All members are static; the two path fields are shared by every caller of the plug-in
    /// methods in the process.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Base folder for plug-in assemblies, placed before sProcessorsDirectory and the
        /// configured file name: "Bin" + "\ChannelProcessors" + "\" + "P.dll" gives
        /// "Bin\ChannelProcessors\P.dll". Left empty, the path begins with a backslash and resolves
        /// from the root of the current drive.
        /// </summary>
        public static string sPlugInDir = "";

        /// <summary>
        /// Begins with its own backslash, so sPlugInDir is joined to it without a separator of its
        /// own.
        /// </summary>
        public static string sProcessorsDirectory = @"\ChannelProcessors";

        /// <summary>
        /// 得到节点的Tag对象
        /// </summary>
        /// <param name="theNode"></param>
        /// <returns></returns>
        public static TreeNodeTagInfo GetNodeTagObject( TreeNode theNode)
        {
            // A null node gives null rather than throwing, so a tree's SelectedNode can be passed
            // directly.
            if (theNode == null)
            {
                return null;
            }

            // The as-cast yields null when Tag is unset or holds some other type.
            return theNode.Tag as TreeNodeTagInfo;
        }

        /// <summary>
        /// 得到节点的Tag对象
        /// </summary>
        /// <returns> 包含业务字段键值对的Hashtable  </returns>
        public static Hashtable GetRealNodeTagObject(TreeNode theNode)
        {
            if (theNode == null)
            {
                return null;
            }

            // Unwraps TreeNode.Tag, then TreeNodeTagInfo.Tag, then CommonNodeTag.RealObject; any
            // missing level returns null.
            TreeNodeTagInfo nodeTagObject = theNode.Tag as TreeNodeTagInfo;

            if (nodeTagObject == null)
            {
                return null;
            }
            CommonNodeTag realTag = nodeTagObject.Tag;

            // Nodes built with the one-argument TreeNodeTagInfo constructor have a null Tag and
            // end here.
            if (realTag == null || realTag.RealObject == null)
            {
                return null;
            }

            // A RealObject of any type other than Hashtable also gives null through the as-cast.
            return realTag.RealObject as Hashtable;
        }




        /// <summary>
        /// 将DataTable中的数据行转换为Hashtable
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static Hashtable DataRowToHashtable(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Keys are the column names and values are the raw cell contents, so a database null
            // is stored as DBNull.Value, not as null.
            Hashtable table = new Hashtable();

            DataTable dt = row.Table;

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                DataColumn dc = dt.Columns[i];

                table.Add(dc.ColumnName, row[i]);
            }

            return table;
        }

        /// <summary>
        /// 过滤DataTable，得到指定ID行,没有返回空
        /// </summary>
        /// <param name="iID"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataRow FilteRowForDataTable(int iID, DataTable dt)
        {
            // A null or empty table gives null without a lookup. Rows.Find searches by the table's
            // primary key, so dt needs a one-column primary key holding the ID; without one Find
            // throws MissingPrimaryKeyException, which this method does not catch.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Find returns null when no row has that key, so a miss also ends as null.
                DataRow dr = dt.Rows.Find(new object[] { iID });
                return dr;
            }
            return null;
        }

        /// <summary>
        /// 生成处理器对应的系统运行参数，替换系统参数(如通道ID,通道名等)
        /// </summary>
        /// <param name="sArg"></param>
        /// <param name="systemParams"></param>
        /// <returns></returns>
        public static string BuildProcessorParams(string sArg, Hashtable systemParams )
        {
            // Any failure returns sArg unchanged, so a partly edited document is never returned.
            // Failures include sArg being null or not XML, and a matched param that has no name
            // attribute.
            try
            {
                // A null table skips parsing entirely, so sArg comes back exactly as passed.
                if (systemParams == null)
                {
                    return sArg;
                }

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver the parser does not fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(sArg);
                // The XPath is absolute, so it matches only when the root element is processor,
                // even though it runs from DocumentElement. Example: <param name="ChannelID"
                // type="system"/> with systemParams["ChannelID"] = 7 gets the text 7. A param
                // whose name is not a key keeps its content.
                XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes(@"/processor/designtimeParameters/param[@type='system']");

                if (nodeList != null && nodeList.Count > 0)
                {
                    foreach (XmlNode item in nodeList)
                    {
                        if (item.NodeType == XmlNodeType.Element)
                        {
                            string sName = item.Attributes["name"].Value;
                            if (systemParams.ContainsKey(sName))
                            {
                                // The value is assigned as InnerText, so "<" or "&" in it is
                                // escaped rather than parsed as markup.
                                item.InnerText = systemParams[sName].ToString();
                            }
                        }
                    }
                }

                // The re-serialised document is returned even when nothing was replaced, so its
                // whitespace can differ from sArg while the content is the same.
                return xmlDoc.OuterXml;
            }
            catch
            {
                return sArg;
            }

        }

        /// <summary>
        /// 生成处理器默认运行参数
        /// </summary>
        /// <param name="sProcessorID"></param>
        /// <param name="sProcessorName"></param>
        /// <returns></returns>
        public static string GetDefaultProcessorParams( string sProcessorID, string sProcessorName )
        {
            // The ID and name are XML-escaped, so a quote, "<" or "&" in either keeps the XML
            // well-formed.
            string sRuntimeArg = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" + @"<processor id=""" +
                     System.Security.SecurityElement.Escape(sProcessorID) + @""" name=""" + System.Security.SecurityElement.Escape(sProcessorName) + @""" enabled=""true"" ><runtimeParameters></runtimeParameters></processor>";

            // This default is what CallChannelProcessorPlugDll returns on each of its failure
            // paths.
            return sRuntimeArg;
        }

        /// <summary>
        /// 调用处理器插件,根据处理器类型调用acx或dll
        /// </summary>
        /// <param name="sDesigntimeInvokingInfo"></param>
        /// <param name="sProcessorID"></param>
        /// <param name="sProcessorName"></param>
        /// <param name="sChannelID"></param>
        /// <param name="sDesigntimeArg"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public static string CallChannelProcessorPlugDll(string sDesigntimeInvokingInfo, string sProcessorID, string sProcessorName, 
                                                                 string sChannelID, string sDesigntimeArg, out string sError)
        {
            // sError stays empty only on success; each failure path assigns it. Callers must test
            // sError, because both outcomes return a usable XML string.
            sError = string.Empty;

            // Built before any check, so every early return has processor XML with the given id
            // and name and an empty runtimeParameters element.
            string sRuntimeArg = GetDefaultProcessorParams(sProcessorID, sProcessorName);

            if (sDesigntimeInvokingInfo == null || sDesigntimeInvokingInfo.Length == 0)
            {
                sError = "没有处理器配置信息!";
                return sRuntimeArg;
            }
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.LoadXml(sDesigntimeInvokingInfo);

                // The root element's type attribute picks the loader; if the attribute is missing
                // this throws and the catch reports the exception message. The match is
                // case-sensitive, so any value other than DOTNET or COM falls through the switch
                // to the error after it.
                string pluginType = xdoc.DocumentElement.Attributes["type"].Value;
                switch (pluginType)
                {
                    case "DOTNET":
                        // The root element must be named momExtendInterface, because the XPath is
                        // absolute. AssemblyPath and ClassFullName are interfaceInfo children, and
                        // each value is read from its value attribute.
                        XmlNode assemblyNode = xdoc.DocumentElement.SelectSingleNode("/momExtendInterface/interfaceInfo[@name='AssemblyPath']");
                        if (assemblyNode == null)
                        {
                            sError = "处理器配置信息不完整!";
                            return sRuntimeArg;
                        }
                        string sAssembly = assemblyNode.Attributes["value"].Value;

                        XmlNode classnameNode = xdoc.DocumentElement.SelectSingleNode("/momExtendInterface/interfaceInfo[@name='ClassFullName']");
                        if (classnameNode == null)
                        {
                            sError = "处理器配置信息不完整!";
                            return sRuntimeArg;
                        }
                        string sClassFullName = classnameNode.Attributes["value"].Value;

                        string sPath = sPlugInDir + sProcessorsDirectory + @"\" + sAssembly;

                        if (!File.Exists(sPath))
                        {
                            sError = "处理器DLL不存在.";
                            return sRuntimeArg;
                        }

                        // A load failure throws, and the catch turns it into sError carrying the
                        // exception message.
                        Assembly aTheAssembly = Assembly.LoadFrom(sPath);
                        if (aTheAssembly == null)
                        {
                            sError = "Assembly加载失败!";
                            return sRuntimeArg;
                        }
                        // CreateInstance returns null when the class name is not found in the
                        // assembly, which is handled just below. A class that does not implement
                        // IChannelProcessorConfig makes the cast throw instead.
                        IChannelProcessorConfig processorConfig = (IChannelProcessorConfig)aTheAssembly.CreateInstance(sClassFullName);

                        if (processorConfig == null)
                        {
                            sError = "创建处理器对象失败!";
                            return sRuntimeArg;
                        }
                        // The plug-in receives the channel ID and the design-time XML and must
                        // return runtime XML with a processor root element.
                        string generatedRuntimeArg = processorConfig.Configure(sChannelID, sDesigntimeArg);
                        if (generatedRuntimeArg == null || generatedRuntimeArg.Length == 0)
                        {
                            sError = "处理器返回值错误!";
                            return sRuntimeArg;
                        }

                        XmlDocument xd = new XmlDocument();
                        xd.XmlResolver = null;
                        xd.LoadXml(generatedRuntimeArg);
                        // If the root is not processor, node is null and reading NodeType throws,
                        // so the catch reports the exception message and the default is returned.
                        XmlNode node = xd.DocumentElement.SelectSingleNode("/processor");
                        // Whatever the plug-in wrote, id and name are overwritten with the values
                        // passed in and enabled is forced to true, each added when absent.
                        // Example: <processor name="x"> returned for ID 3 and name Y becomes
                        // <processor name="Y" id="3" enabled="true">.
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            if (node.Attributes["id"] != null)
                            {
                                node.Attributes["id"].Value = sProcessorID;
                            }
                            else
                            {
                                XmlAttribute aId = xd.CreateAttribute("id");
                                aId.Value = sProcessorID;
                                node.Attributes.Append(aId);
                            }

                            if (node.Attributes["name"] != null)
                            {
                                node.Attributes["name"].Value = sProcessorName;
                            }
                            else
                            {
                                XmlAttribute aName = xd.CreateAttribute("name");
                                aName.Value = sProcessorName;
                                node.Attributes.Append(aName);
                            }

                            if (node.Attributes["enabled"] != null)
                            {
                                node.Attributes["enabled"].Value = "true";
                            }
                            else
                            {
                                XmlAttribute aEnabled = xd.CreateAttribute("enabled");
                                aEnabled.Value = "true";
                                node.Attributes.Append(aEnabled);
                            }
                            return xd.OuterXml;
                        }

                        sError = "处理器返回值错误!";
                        return sRuntimeArg;

                    case "COM": //COM类型
                        // The COM branch needs only a ProcID entry, whose value is the ProgID of
                        // the registered component.
                        XmlNode procIDNode = xdoc.DocumentElement.SelectSingleNode("/momExtendInterface/interfaceInfo[@name='ProcID']");
                        if (procIDNode == null)
                        {
                            sError = "处理器配置信息不完整!";
                            return sRuntimeArg;
                        }
                        string sProgID = procIDNode.Attributes["value"].Value;

                        // Passing true makes an unregistered ProgID throw, which the catch
                        // reports, instead of giving back a null type.
                        Type aTheType = Type.GetTypeFromProgID(sProgID,true);
                        
                        Object comProcessorConfig = Activator.CreateInstance(aTheType);

                        if (comProcessorConfig == null)
                        {
                            sError = "创建处理器对象失败!";
                            return sRuntimeArg;
                        }
                            
                        object[] arParams = new object[2];
                        arParams[0] = sChannelID;
                        arParams[1] = sDesigntimeArg;
                        // Configure is called late-bound by name, with the channel ID and the
                        // design-time XML in that order. The result is cast to string, so a return
                        // value of another type throws into the catch.
                        string generatedRuntimeMethodArg = (string)aTheType.InvokeMember("Configure",BindingFlags.InvokeMethod,
                                      null,comProcessorConfig, arParams);
                        comProcessorConfig = null;
                        GC.Collect();

                        if (generatedRuntimeMethodArg == null || generatedRuntimeMethodArg.Length == 0)
                        {
                            sError = "处理器返回值错误!";
                            return sRuntimeArg;
                        }

                        XmlDocument xmd = new XmlDocument();
                        xmd.XmlResolver = null;
                        xmd.LoadXml(generatedRuntimeMethodArg);
                        XmlNode nde = xmd.DocumentElement.SelectSingleNode("/processor");
                        // From here the stamping of id, name and enabled matches the DOTNET
                        // branch.
                        if (nde.NodeType == XmlNodeType.Element)
                        {
                            if (nde.Attributes["id"] != null)
                            {
                                nde.Attributes["id"].Value = sProcessorID;
                            }
                            else
                            {
                                XmlAttribute aId = xmd.CreateAttribute("id");
                                aId.Value = sProcessorID;
                                nde.Attributes.Append(aId);
                            }

                            if (nde.Attributes["name"] != null)
                            {
                                nde.Attributes["name"].Value = sProcessorName;
                            }
                            else
                            {
                                XmlAttribute aName = xmd.CreateAttribute("name");
                                aName.Value = sProcessorName;
                                nde.Attributes.Append(aName);
                            }

                            if (nde.Attributes["enabled"] != null)
                            {
                                nde.Attributes["enabled"].Value = "true";
                            }
                            else
                            {
                                XmlAttribute aEnabled = xmd.CreateAttribute("enabled");
                                aEnabled.Value = "true";
                                nde.Attributes.Append(aEnabled);
                            }
                            return xmd.OuterXml;
                        }

                        sError = "处理器返回值错误!";
                        return sRuntimeArg;
                }
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                return sRuntimeArg;
            }
            // Reached only when type is neither DOTNET nor COM, since every path inside both cases
            // returns.
            sError = "没有处理器配置信息!";
            return sRuntimeArg;
        }

        /// <summary>
        /// 修改处理器并返回新的处理器运行参数，返回空表示修改失败
        /// </summary>
        /// <param name="sDesigntimeInvokingInfo"></param>
        /// <param name="sProcessorID"></param>
        /// <param name="sProcessorName"></param>
        /// <param name="sChannelID"></param>
        /// <param name="sDesigntimeArg"></param>
        /// <param name="sRuntimeArg"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public static string ModifyChannelProcessorRuntimeParams(string sDesigntimeInvokingInfo, string sProcessorID, string sProcessorName, 
                                                      string sChannelID, string sDesigntimeArg, string sRuntimeArg, out string sError)
        {
            // On failure the caller's sRuntimeArg comes back unchanged, which may be null or
            // empty; success shows only as an empty sError.
            sError = string.Empty;

            string modifiedRuntimeMethodArg = sRuntimeArg;

           

            // No default XML is built here, unlike in CallChannelProcessorPlugDll; the same
            // validation and plug-in loading steps follow.
            if (sDesigntimeInvokingInfo == null || sDesigntimeInvokingInfo.Length == 0)
            {
                sError = "没有处理器配置信息!";
                return modifiedRuntimeMethodArg;
            }
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.LoadXml(sDesigntimeInvokingInfo);

                string pluginType = xdoc.DocumentElement.Attributes["type"].Value;
                switch (pluginType)
                {
                    case "DOTNET":
                        XmlNode assemblyNode = xdoc.DocumentElement.SelectSingleNode("/momExtendInterface/interfaceInfo[@name='AssemblyPath']");
                        if (assemblyNode == null)
                        {
                            sError = "处理器配置信息不完整!";
                            return modifiedRuntimeMethodArg;
                        }
                        string sAssembly = assemblyNode.Attributes["value"].Value;

                        XmlNode classnameNode = xdoc.DocumentElement.SelectSingleNode("/momExtendInterface/interfaceInfo[@name='ClassFullName']");
                        if (classnameNode == null)
                        {
                            sError = "处理器配置信息不完整!";
                            return modifiedRuntimeMethodArg;
                        }
                        string sClassFullName = classnameNode.Attributes["value"].Value;

                        string sPath = sPlugInDir + sProcessorsDirectory + @"\" + sAssembly;

                        if (!File.Exists(sPath))
                        {
                            sError = "处理器DLL不存在.";
                            return modifiedRuntimeMethodArg;
                        }

                        Assembly aTheAssembly = Assembly.LoadFrom(sPath);
                        if (aTheAssembly == null)
                        {
                            sError = "Assembly加载失败!";
                            return modifiedRuntimeMethodArg;
                        }

                        IChannelProcessorConfig processorConfig = (IChannelProcessorConfig)aTheAssembly.CreateInstance(sClassFullName);

                        if (processorConfig == null)
                        {
                            sError = "创建处理器对象失败!";
                            return modifiedRuntimeMethodArg;
                        }
                        
                        //调用处理器的Modify方法，改变系统参数里的处理器信息
                        string newRuntimeArg = processorConfig.Modify( sChannelID, sDesigntimeArg,  sRuntimeArg   );
                        // The plug-in gets the current runtime XML along with the channel ID and
                        // design-time XML. An empty answer keeps the old runtime XML.
                        if (newRuntimeArg == null || newRuntimeArg.Length == 0)
                        {
                            sError = "处理器返回值错误!";
                            return modifiedRuntimeMethodArg;
                        }

                        XmlDocument xd = new XmlDocument();
                        xd.XmlResolver = null;
                        xd.LoadXml(newRuntimeArg);
                        XmlNode node = xd.DocumentElement.SelectSingleNode("/processor");
                        // The result is stamped with id, name and enabled="true" exactly as in
                        // CallChannelProcessorPlugDll, so the plug-in's output cannot change the
                        // processor's identity or disable it.
                        if (node.NodeType == XmlNodeType.Element)
                        {
                            if (node.Attributes["id"] != null)
                            {
                                node.Attributes["id"].Value = sProcessorID;
                            }
                            else
                            {
                                XmlAttribute aId = xd.CreateAttribute("id");
                                aId.Value = sProcessorID;
                                node.Attributes.Append(aId);
                            }

                            if (node.Attributes["name"] != null)
                            {
                                node.Attributes["name"].Value = sProcessorName;
                            }
                            else
                            {
                                XmlAttribute aName = xd.CreateAttribute("name");
                                aName.Value = sProcessorName;
                                node.Attributes.Append(aName);
                            }

                            if (node.Attributes["enabled"] != null)
                            {
                                node.Attributes["enabled"].Value = "true";
                            }
                            else
                            {
                                XmlAttribute aEnabled = xd.CreateAttribute("enabled");
                                aEnabled.Value = "true";
                                node.Attributes.Append(aEnabled);
                            }
                            return xd.OuterXml;
                        }
                        sError = "处理器返回值错误!";
                        return modifiedRuntimeMethodArg;

                    case "COM"://COM类型
                        // ProgID lookup and activation follow the COM branch of
                        // CallChannelProcessorPlugDll, with the same errors for a missing ProcID
                        // entry or an unregistered ProgID.
                        XmlNode procIDNode = xdoc.DocumentElement.SelectSingleNode("/momExtendInterface/interfaceInfo[@name='ProcID']");
                        if (procIDNode == null)
                        {
                            sError = "处理器配置信息不完整!";
                            return modifiedRuntimeMethodArg;
                        }
                        string sProgID = procIDNode.Attributes["value"].Value;

                        Type aTheType = Type.GetTypeFromProgID(sProgID, true);
                        Object comProcessorConfig = Activator.CreateInstance(aTheType);

                        if (comProcessorConfig == null)
                        {
                            sError = "创建处理器对象失败!";
                            return modifiedRuntimeMethodArg;
                        }

                        // Modify takes three arguments in the order channel ID, design-time XML,
                        // current runtime XML, the same order as the .NET interface call above.
                        object[] arParams = new object[3];
                        arParams[0] = sChannelID;
                        arParams[1] = sDesigntimeArg;
                        arParams[2] = sRuntimeArg;

                        string modifiedRuntimeArg = (string)aTheType.InvokeMember("Modify", BindingFlags.InvokeMethod,
                                      null, comProcessorConfig, arParams);
                        comProcessorConfig = null;
                        GC.Collect();

                        if (modifiedRuntimeArg == null || modifiedRuntimeArg.Length == 0)
                        {
                            sError = "处理器返回值错误!";
                            return modifiedRuntimeMethodArg;
                        }

                        XmlDocument xmd = new XmlDocument();
                        xmd.XmlResolver = null;
                        xmd.LoadXml(modifiedRuntimeArg);
                        XmlNode nde = xmd.DocumentElement.SelectSingleNode("/processor");
                        if (nde.NodeType == XmlNodeType.Element)
                        {
                            if (nde.Attributes["id"] != null)
                            {
                                nde.Attributes["id"].Value = sProcessorID;
                            }
                            else
                            {
                                XmlAttribute aId = xmd.CreateAttribute("id");
                                aId.Value = sProcessorID;
                                nde.Attributes.Append(aId);
                            }

                            if (nde.Attributes["name"] != null)
                            {
                                nde.Attributes["name"].Value = sProcessorName;
                            }
                            else
                            {
                                XmlAttribute aName = xmd.CreateAttribute("name");
                                aName.Value = sProcessorName;
                                nde.Attributes.Append(aName);
                            }

                            if (nde.Attributes["enabled"] != null)
                            {
                                nde.Attributes["enabled"].Value = "true";
                            }
                            else
                            {
                                XmlAttribute aEnabled = xmd.CreateAttribute("enabled");
                                aEnabled.Value = "true";
                                nde.Attributes.Append(aEnabled);
                            }
                            return xmd.OuterXml;
                        }

                        sError = "处理器返回值错误!";
                        return modifiedRuntimeMethodArg;
                }
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                return modifiedRuntimeMethodArg;
            }
            // Reached only for an unrecognised type value; sRuntimeArg is handed back unchanged.
            sError = "没有处理器配置信息!";
            return modifiedRuntimeMethodArg;
        }




    }


    /// <summary>
    /// 树节点Tag信息
    /// </summary>
    public class TreeNodeTagInfo
    {
        /// <summary>
        /// Set in both constructors and not changed anywhere in this file.
        /// </summary>
        public TreeNodeType NodeType;

        /// <summary>
        /// Null when the one-argument constructor is used, and GetRealNodeTagObject then returns
        /// null for the node.
        /// </summary>
        public CommonNodeTag Tag;

        public TreeNodeTagInfo( TreeNodeType treeNodeType)
        {
            this.NodeType = treeNodeType;
        }

        public TreeNodeTagInfo ( TreeNodeType treeNodeType, CommonNodeTag oTag )
        {
            this.NodeType = treeNodeType;
            this.Tag = oTag;
        }
    }

    /// <summary>
    /// 树节点Tag的真正内容
    /// </summary>
    public class CommonNodeTag
    {
        /// <summary>
        /// Typed as object; GetRealNodeTagObject exposes it only when it is a Hashtable.
        /// </summary>
        public object RealObject;
        /// <summary>
        /// A new empty table per instance. The two-argument constructor replaces it with the
        /// caller's table, which is held by reference and may be null.
        /// </summary>
        public Hashtable ContextObjectColl = new Hashtable();

        public CommonNodeTag(object oObj)
        {
            RealObject = oObj;
        }

        public CommonNodeTag(object oObj, Hashtable context )
        {
            RealObject = oObj;
            ContextObjectColl = context;
        }
    }
}
