using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.CoreAdapter.Resources;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Class to parse a Xml-file for a CoreAdapter, inits the context menu trees for the PlatformManager from a XML-file
    /// </summary>
    internal class CoreAdapterXML
    {
        #region Fields

        /// <summary>
        /// Variable for the MessageWrapper
        /// </summary>
        private MessageWrapper messageWrapper;

        /// <summary>
        /// Variable for the XML document
        /// </summary>
        private XmlDocument doc;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the XML document
        /// </summary>
        public XmlDocument Doc
        {
            get { return this.doc; }
            set { this.doc = value; }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreAdapterXML"/> class.
        /// </summary>
        /// <param name="configFile">contains the assembly of the XML file</param>
        public CoreAdapterXML(string configFile)
        {
            // configFile is the XML text itself, not a path, since it goes to LoadXml. With null
            // content, messageWrapper and doc both stay null, and the methods that check doc
            // return their defaults.
            if (configFile != null)
            {
                this.messageWrapper = new MessageWrapper(int.Parse(Contents.MAIN_MODUL_NUMBER),
                    int.Parse(Contents.SUB_MODUL_NUMBER), PlatformManagementConstants.GetComponentName());

                this.doc = new XmlDocument();
                // Without a resolver, LoadXml does not fetch external DTDs or entities that the
                // content refers to.
                this.doc.XmlResolver = null;

                try
                {
                    this.doc.LoadXml(configFile);
                }
                catch (XmlException)
                {
                    // Malformed content leaves doc null instead of letting the constructor throw,
                    // so the methods that check doc fall back to their defaults.
                    this.doc = null;
                }
                catch (FileNotFoundException)
                {
                    this.doc = null;
                }
            }
        }

        #region Basic Methodes

        /// <summary>
        /// Method to parse the inputstring to many substrings with ; 
        /// </summary>
        /// <param name="instr">inputstring</param>
        /// <returns>list of strings initialized with the substrings</returns>
        private List<string> StringParse(string instr)
        {
            // Splits at every ';' and trims each piece. Empty pieces between two ';' are kept, a
            // trailing ';' adds none, and empty input gives an empty list. The result is never
            // null. Example: 'A*; B ;;C' gives [A*, B, "", C].
            List<string> retValue = new List<string>();
            string parseString = "";

            // Remove garbage
            while(instr.Contains("\n"))
            {
                instr = instr.Remove(instr.IndexOf("\n"), 1);
            }
            while (instr.Contains("\r"))
            {
                instr = instr.Remove(instr.IndexOf("\r"), 1);
            }
            while  (instr.Contains("\t"))
            {
                instr = instr.Remove(instr.IndexOf("\t"), 1);
            }

            // Generate the substrings
            while (instr.Length > 0)
            {
                if (instr.Contains(";"))
                {
                    parseString = instr.Substring(0, instr.IndexOf(";"));                   
                    instr = instr.Substring(parseString.Length + 1, instr.Length - parseString.Length - 1);
                }
                else
                {
                    parseString = instr;
                    instr = "";
                }

                parseString = parseString.Trim();
                retValue.Add(parseString);
            }

            return retValue;         
        }

        /// <summary>
        /// Method to search for a XmlNode that represents the inputstring and contains a star in his InnerText 
        /// </summary>
        /// <param name="iname">inputstring to search for</param>
        /// <param name="start">startnode for the search</param>
        /// <returns>the XmlNode or null if not found</returns>
        private XmlNode SearchXMLTextStar(string iname, XmlNode start)
        {
            // found is only set in the text-node branch, so in the element branch it stays false
            // and the size loops below always run to the end.
            bool found = false;
            if (start == null)
            {
                return null;
            }

            if (start.Name.Equals("#text")) // If Node is Type Text it could contains the searching string
            {
                // Only text holding a '*' is tried here; text without one is left to
                // SearchXMLTextExact.
                if (start.InnerText.Trim().Contains("*")) // Has to contain a star * else it is not interesting
                {
                    List<string> parser = StringParse(start.InnerText.Trim());
                    if(parser != null)
                        for(int i = 0; (!found) && (parser.Count > i); i++)
                        {
                            // Each entry loses its last character (the '*' in "Mod*") and matches
                            // when that prefix occurs anywhere in iname, not only at its start.
                            // "Mod*" matches both "Module12" and "XModule"; a bare "*" leaves an
                            // empty prefix and matches every name.
                            if(parser[i].Length > 0 && iname.Contains(parser[i].Substring(0, parser[i].Length -1)))
                            {
                                found = true;
                            }
                        }
                    
                    if (found)
                        return start;
                }
                return null;
            }
            else           // Search all childs
            {
                XmlNode returnNode = null;
                XmlNode tempNode = null;

                // Depth-first over the children, with comments skipped. When several text nodes
                // match, the one with the longer matching entry wins; on equal length the earlier
                // one in document order stays.
                foreach(XmlNode child in start.ChildNodes)
                {
                    if(child.NodeType != XmlNodeType.Comment)
                        tempNode = SearchXMLTextStar(iname, child);

                    if(tempNode != null)
                    {
                        if(returnNode != null)
                        {
                            int sizeOld = 0;
                            int sizeTemp = 0;

                            // search for the strings with the shortest difference
                            List<string> parser = StringParse(returnNode.InnerText.Trim());
                            if (parser != null)
                                for (int i = 0; (!found) && (parser.Count > i); i++)
                                {
                                    if (iname.Contains(parser[i].Substring(0, parser[i].Length - 1)))
                                    {
                                        sizeOld = parser[i].Length;
                                    }
                                 }

                            parser = StringParse(tempNode.InnerText.Trim());
                            if (parser != null)
                                for (int i = 0; (!found) && (parser.Count > i); i++)
                                {
                                    if (iname.Contains(parser[i].Substring(0, parser[i].Length - 1)))
                                    {
                                        sizeTemp = parser[i].Length;
                                    }
                                }

                            // Each size is that of the last matching entry in its node. Example
                            // for "Module12": "Mod*" gives 4 and "Module*" gives 7, so the node
                            // holding "Module*" wins.
                            if (sizeOld < sizeTemp)
                            {
                                returnNode = tempNode;
                            }
                        }
                        else
                        {
                            returnNode = tempNode;
                        }
                    }
                }
                return returnNode;      
            }
        }

        /// <summary>
        /// Method to search for a XmlNode that represents the inputstring and not contains a star in his InnerText 
        /// </summary>
        /// <param name="iname">inputstring to search for</param>
        /// <param name="start">startnode for the search</param>
        /// <returns>the XmlNode or null if not found</returns>
        private XmlNode SearchXMLTextExact(string iname, XmlNode start)
        {
            XmlNode retNode = null;
            bool found = false;

            if(start == null)
            {
                return null;
            }

            if (start.Name.Equals("#text")) // If Node is Type Text it could contains the searching string
            {
                List<string> parser = StringParse(start.InnerText.Trim());

                // A whole entry must equal iname, compared case-sensitively. The first matching
                // text node in document order wins.
                if (parser.Contains(iname))
                    found = true;

                if (found)
                    return start;
                return null;
            }
            else
            {
                foreach(XmlNode child in start.ChildNodes)
                {
                    if(child.NodeType != XmlNodeType.Comment)
                        retNode = SearchXMLTextExact(iname, child);

                    if(retNode != null)
                    {
                        break;
                    }
                }

                return retNode;      
            }
        }

        /// <summary>
        /// Method to search for a XmlNode  
        /// </summary>
        /// <param name="iname">contains the search string for the Node</param>
        /// <param name="start">startNode</param>
        /// <returns>node that represents the current node in the tree</returns>
        private XmlNode SearchXMLNode(string iname, XmlNode start)
        {
            XmlNode retNode = null;

            if(start == null)
            {
               return null;
            }

            // start itself is checked before its children, so start is returned when its own name
            // matches. Otherwise the first element with that name at any depth, in document order,
            // is returned. Names compare case-sensitively.
            if (iname.Equals(start.Name))
            {

                    return start;

            }
            else
            {
                foreach(XmlNode child in start.ChildNodes)
                {
                    if(child.NodeType != XmlNodeType.Comment)
                        retNode = SearchXMLNode(iname, child);

                    if(retNode != null)
                    {
                        break;
                    }
                }

                return retNode;      
            }
        }
        #endregion Basic Methodes

        #region XML-Interface Methodes

        /// <summary>
        /// Method to get the stack-icon assembly
        /// </summary>
        /// <returns>ordered dictionary with the stack-icon assembly of the current device</returns>
        public Dictionary<RapidProStackStates, int> getStackIcons()
        {
            // As in the other lookups, only the subtree of the document's first node is searched.
            // The root element must therefore come first, because an XML declaration or a comment
            // before it is a separate first node.
            XmlNode result = SearchXMLNode("StackIcons", doc.FirstChild);
            Dictionary<RapidProStackStates, int> dictRetVal = new Dictionary<RapidProStackStates, int>();

            foreach(XmlNode node in result.ChildNodes)
            {
                // Unknown element names are skipped. The names ending in oldFW map to the _oldFW
                // states. A repeated element makes Add throw, and text that is not an integer
                // makes int.Parse throw.
                switch (node.Name)
                {
                    case "noMC":
                        dictRetVal.Add(RapidProStackStates.noMC, int.Parse(node.InnerText.Trim()));
                        break;
                    case "noMColdFW":
                        dictRetVal.Add(RapidProStackStates.noMC_oldFW, int.Parse(node.InnerText.Trim()));
                        break;
                    case "errorMode":
                        dictRetVal.Add(RapidProStackStates.errorMode, int.Parse(node.InnerText.Trim()));
                        break;
                    case "RamRun":
                        dictRetVal.Add(RapidProStackStates.RamRun, int.Parse(node.InnerText.Trim()));
                        break;
                    case "RamRunoldFW":
                        dictRetVal.Add(RapidProStackStates.RamRun_oldFW, int.Parse(node.InnerText.Trim()));
                        break;
                    case "FlashRun":
                        dictRetVal.Add(RapidProStackStates.FlashRun, int.Parse(node.InnerText.Trim()));
                        break;
                    case "FlashRunoldFW":
                        dictRetVal.Add(RapidProStackStates.FlashRun_oldFW, int.Parse(node.InnerText.Trim()));
                        break;
                    case "Stop":
                        dictRetVal.Add(RapidProStackStates.Stop, int.Parse(node.InnerText.Trim()));
                        break;
                    case "StopoldFW":
                        dictRetVal.Add(RapidProStackStates.Stop_oldFW, int.Parse(node.InnerText.Trim()));
                        break;
                }
            }

            return dictRetVal;
        }

        /// <summary>
        /// Method to get the current possible modules for a device
        /// </summary>
        /// <returns>list of strings contains the current modul strings</returns>
        public List<string> GetTypes()
        {
            List<string> moduls = new List<string>();
            XmlNode result = SearchXMLNode("TYPES", doc.FirstChild);

            foreach (XmlNode node in result.ChildNodes)
            {
                // Text, comment and whitespace nodes have names starting with '#'. Skipping them
                // leaves the names of the child elements of TYPES, in document order, with
                // duplicates kept.
                if (!node.Name.Contains("#"))
                {
                    moduls.Add(node.Name);
                }
            }
            return moduls;
        }

        /// <summary>
        /// Method to build the nodes for the subtree of the contextmenu, recursive 
        /// </summary>
        /// <param name="start">node to start the build with</param>
        /// <param name="parent">parent node for the node to build</param>
        /// <returns>node with partial tree for contextmenu</returns>
        private PlatformManagerCoreAdapterContextMenuNode BuildContextMenu(XmlNode start, PlatformManagerCoreAdapterContextMenuNode parent)
        {
            PlatformManagerCoreAdapterContextMenuNode retNode = new PlatformManagerCoreAdapterContextMenuNode("",0,0,0 ,0, "", parent);

            // Init to notfind or notset errors
            retNode.Text = "Text Not Found!";
            retNode.State = -1;
            retNode.Type = -1;
            retNode.Guid = "GUID Not Found!";
            retNode.CmdId = -1;

            // A repeated Text, Type, State, CmdID or GUID element overwrites the earlier one, so
            // the last one wins. A missing one keeps its marker from above. Other element names
            // are ignored.
            foreach (XmlNode child in start.ChildNodes) // Search for information and initialize it
            {
                if(child.Name.Equals("Text"))
                {
                    retNode.Text = child.InnerText.Trim();

                }

                if (child.Name.Equals("MENUITEM"))
                {
                    // MENUITEM children are built recursively and added in document order, so the
                    // menu keeps the order of the file.
                    PlatformManagerCoreAdapterContextMenuNode temp = this.BuildContextMenu(child, retNode);
                    retNode.AddChild(temp);

                }

                if (child.Name.Equals("Type"))
                {
                    // Text that is not an integer makes int.Parse throw, which aborts the whole
                    // menu build.
                    retNode.Type = int.Parse(child.InnerText.Trim());
                }
                
                if (child.Name.Equals("State"))
                {
                    retNode.State = int.Parse(child.InnerText.Trim());
                }

                if (child.Name.Equals("CmdID"))
                {
                    retNode.CmdId = int.Parse(child.InnerText.Trim());
                }

                if(child.Name.Equals("GUID"))
                {
                    retNode.Guid = child.InnerText.Trim();
                }
            }

            return retNode;
        }

        /// <summary>
        /// Method to give every node in the tree a unique ID 
        /// </summary>
        /// <param name="knoten">list with the nodes to identify</param>
        /// <param name="index">identifier</param>
        /// <returns>list with identified nodes</returns>
        private List<PlatformManagerCoreAdapterContextMenuNode> GiveIds(List<PlatformManagerCoreAdapterContextMenuNode> knoten, int index)
        {
            // Breadth-first numbering: the children of knoten[index] are appended, and each gets
            // its position in the list as Id. Example: a root with children A and B, and C under
            // A, gives A=1, B=2, C=3. The root at index 0 gets no Id here.
            PlatformManagerCoreAdapterContextMenuNode aktKnoten = knoten[index];
            int anzahl = knoten.Count;

            foreach(PlatformManagerCoreAdapterContextMenuNode tempKnoten in aktKnoten.Children)
            {
                tempKnoten.Id = anzahl;
                anzahl++;
                knoten.Add(tempKnoten);
            }

            // Stops once the node at index is the last in the list, so nothing is left to expand.
            // Each node costs one recursive call, so the stack depth grows with the node count.
            if (index == knoten.Count - 1) // last knoten nothing left to do
            {
                return knoten;
            }
            else
            {
                index++;
                knoten = this.GiveIds(knoten, index);
                return knoten;
            }
        }

        /// <summary>
        /// Method to get the context menu by the current module type
        /// </summary>
        /// <param name="itype">contains the modultype</param>
        /// <returns>contextmenu tree</returns>
        public CoreAdapterContextMenuTree GetContextMenuByType(string itype)
        {
            XmlNode result = doc.FirstChild;
            CoreAdapterContextMenuTree ret = new CoreAdapterContextMenuTree(itype);

            // A null from any step passes through the next searches as null. A missing TYPES, type
            // element or CONTEXTMENU therefore ends in a null return. The type element may sit at
            // any depth below TYPES.
            result = SearchXMLNode("TYPES", result);
            result = SearchXMLNode(itype, result);
            result = SearchXMLNode("CONTEXTMENU", result);

            if(result != null)
            {
                // Build the tree
                foreach(XmlNode child in result.ChildNodes)
                {
                    if (child.Name.Equals("MENUITEM"))
                    {
                        ret.Root.AddChild(this.BuildContextMenu(child, ret.Root));
                    }
                }

                // Give ids to the nodes
                var list = new List<PlatformManagerCoreAdapterContextMenuNode>();

                // The list only drives the numbering; the ids stay on the nodes of ret.
                list.Add(ret.Root);
                list = this.GiveIds(list, 0);
            }
            else
            {
                return null;
            }

            return ret;
        }


     
        /// <summary>
        /// Method to calculate the type for a device
        /// </summary>
        /// <param name="iname">contains the internal devicename</param>
        /// <returns>modultype as string</returns>
        public string GetTypeByCoreNodeType(string iname)
        {
            // Returned when doc is null, TYPEDEF is missing or no entry matches.
            string retValue = "Default";

            if (doc != null)
            {
                XmlNode result = SearchXMLNode("TYPEDEF", doc.FirstChild);

                if (result != null)
                {
                    XmlNode result2 = null;

                    // Exact names are tried before '*' patterns, so a name listed literally wins
                    // over any pattern that also covers it. The result is the name of the element
                    // holding the matching text. Example: <Pump>P100;
                    // P200</Pump><Sensor>S*</Sensor> under TYPEDEF maps "P200" to Pump and "S55"
                    // to Sensor.
                    result2 = SearchXMLTextExact(iname, result);
                    if (result2 != null)
                        return result2.ParentNode.Name;

                    result2 = SearchXMLTextStar(iname, result);
                    if (result2 != null)
                        return result2.ParentNode.Name;

                    return retValue;
                }
                else
                    return retValue;
            }
            else
                return retValue;
        }
        /// <summary>
        /// Method to get the default method by module type
        /// </summary>
        /// <param name="iname">name of the modul type</param>
        /// <returns>cmdID for the default method</returns>
        public int GetDefaultMethodByType(string iname)
        {
            // -1 is returned when doc, TYPES, the type or DefaultMethodCmdID is missing. Text that
            // is not an integer makes int.Parse throw.
            int retValue = -1;

            if (doc != null)
            {
                XmlNode result = SearchXMLNode("TYPES", doc.FirstChild);

                if (result != null)
                {
                    result = SearchXMLNode(iname, result);
                    if (result != null)
                    {
                        XmlNode result2 = SearchXMLNode("DefaultMethodCmdID", result);

                        if (result2 != null)
                        {
                            retValue = int.Parse(result2.InnerText.Trim());
                        }
                        return retValue;
                    }
                    else
                        return retValue;
                }
                else
                    return retValue;
            }
            else
                return retValue;
        }

        /// <summary>
        /// Method to get the expansion state of the subtree for a moduletype
        /// </summary>
        /// <param name="type">moduletype</param>
        /// <returns>expansion state</returns>
        public bool GetExpansionStateByType(string type)
        {
            bool retVal = false;

            if(doc != null)
            {
                XmlNode result = SearchXMLNode("TYPES", doc.FirstChild);

                if (result != null)
                {
                    result = SearchXMLNode(type, result);
                    if (result != null)
                    {
                        XmlNode result2 = SearchXMLNode("EXPANDED", result);

                        if (result2 != null)
                        {
                            // Unlike the other values, this text is not trimmed. Only exactly "1"
                            // means expanded; " 1" or any other text gives false.
                            if (result2.InnerText == "1")
                            {
                                retVal = true;
                            }
                            else
                            {
                                retVal = false;
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Method to get the iconindexes for a moduletype 
        /// </summary>
        /// <param name="iname">moduletype</param>
        /// <returns>array of the iconindexes</returns>
        public int[] GetIconsByType(string iname)
        {
            // Slot 0 comes from ICON, 1 from ALTICONA and 2 from ALTICONB. Each missing element
            // leaves its own slot at 23.
            int[] retVal = new int[3];
            retVal[0] = 23;
            retVal[1] = 23;
            retVal[2] = 23;

            if (doc != null)
            {
                XmlNode result = SearchXMLNode("TYPES", doc.FirstChild);

                if (result != null)
                {
                    result = SearchXMLNode(iname, result);
                    if (result != null)
                    {
                        XmlNode result2 = SearchXMLNode("ICON", result);

                        if (result2 != null)
                        {
                            retVal[0] = int.Parse(result2.InnerText.Trim());
                        }

                        result2 = SearchXMLNode("ALTICONA", result);
                        if (result2 != null)
                        {
                            retVal[1] = int.Parse(result2.InnerText.Trim());
                        }

                        result2 = SearchXMLNode("ALTICONB", result);
                        if (result2 != null)
                        {
                            retVal[2] = int.Parse(result2.InnerText.Trim());
                        }
                        return retVal;
                    }
                    else
                        return retVal;
                }
                else
                    return retVal;
            }
            else
                return retVal;
        }
        #endregion XML-Interface Methodes
    }
}
