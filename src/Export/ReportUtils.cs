/*
 * Works on report XML held in an XmlDocument: it counts and finds elements by name, removes a
 * child of the document element, and appends an HLinks block of page-navigation entries. The two
 * recursive helpers walk the tree depth-first, testing a node, then its first child, then its next
 * sibling, so matches are met in document order. Because of this, the index taken by
 * GetNodeByNumber follows the same order in which GetNodesCount counts. InsertHyperLink builds
 * each entry with createNode and adds the block as the last child of the document element, so a
 * second call adds a second block.
 */
using System;
using System.IO;
using System.Xml;

namespace Export
{
    class ReportUtils
    {
        #region Node manipulation
        /// <summary>
        /// Returns -1 only for a null document. It returns 0 when nothing matches, and also when
        /// the document has no root element, because the helper returns at once on null.
        /// </summary>
        public static int GetNodesCount(XmlDocument tempDoc, string nodeName)
        {
            if (null == tempDoc)
            {
                return -1;
            }

            int result = 0;
            XmlNode rootElement = tempDoc.DocumentElement;
            RecurseXMLDocument(rootElement, nodeName, ref result);

            return result;
        }

        /// <summary>
        /// A single call from a node covers that node, its whole subtree and every sibling after
        /// it, adding to the shared counter through ref.
        /// </summary>
        private static void RecurseXMLDocument(XmlNode root, string nodeName, ref int nodeCount)
        {
            if (null == root)
            {
                return;
            }

            // Only elements are matched; text, comments and other nodes are passed over and the
            // walk goes on through their children and siblings.
            {
                if (root is XmlElement && root.Name == nodeName)
                {
                    nodeCount++;
                }

                if (root.HasChildNodes)
                {
                    RecurseXMLDocument(root.FirstChild, nodeName, ref nodeCount);
                }

                if (null != root.NextSibling)
                {
                    RecurseXMLDocument(root.NextSibling, nodeName, ref nodeCount);
                }
            }
        }

        /// <summary>
        /// Returns Node by it's name and index number (including inner nodes) 
        /// </summary>
        /// <param name="nodeName">Name of node</param>
        /// <param name="nodeNumber">number of node</param>
        /// <returns>Node found or null</returns>
        public static XmlNode GetNodeByNumber(XmlNode rootElement, string nodeName, int nodeNumber)
        {
            // nodeNumber is zero-based, because nodeIndex counts the matches already passed over:
            // with three Row elements, nodeNumber 1 returns the second one and 3 returns null.
            int nodeIndex = 0;

            return RecurseXMLDocument(rootElement, nodeName, nodeNumber, ref nodeIndex);
        }

        private static XmlNode RecurseXMLDocument(XmlNode rootElement, string nodeName, int nodeNumber, ref int nodeIndex)
        {
            XmlNode resultNode = null;

            if (null == rootElement)
            {
                return null;
            }

            {
                if (rootElement is XmlElement && rootElement.Name == nodeName)
                {
                    // A match is returned without raising nodeIndex, and each earlier match raises
                    // it by one, so the index equals the number of matches that come before it.
                    if (nodeIndex == nodeNumber)
                    {//we have found node
                        resultNode = rootElement;
                    }
                    else
                    {
                        nodeIndex++;
                    }
                }

                // The null checks on resultNode stop the walk once a match is found, so no later
                // subtree or sibling is visited.
                if (rootElement.HasChildNodes && null == resultNode)
                {
                    resultNode = RecurseXMLDocument(rootElement.FirstChild, nodeName, nodeNumber, ref nodeIndex);
                }

                if (null != rootElement.NextSibling && null == resultNode)
                {
                    resultNode = RecurseXMLDocument(rootElement.NextSibling, nodeName, nodeNumber, ref nodeIndex);
                }
            }

            return resultNode;
        }

        /// <summary>
        /// Deletes top-level node by name 
        /// </summary>
        /// <param name="tempDoc">XML document containing report</param>
        /// <param name="nodeName">node name to delete</param>
        public static void DeleteNode(XmlDocument tempDoc, string nodeName)
        {
            if (null == tempDoc)
            {
                return;
            }

            XmlNode rootElement = tempDoc.DocumentElement;
            // nodeName is an XPath expression evaluated from the document element, and only its
            // first hit is removed. RemoveChild throws if that hit is not a direct child, so the
            // expression must select a top-level node.
            XmlNode nodeToDel = rootElement.SelectSingleNode(nodeName);

            if (null != nodeToDel)
            {
                rootElement.RemoveChild(nodeToDel);
            }
        }

        /// <summary>
        /// Inserts HyperLinks at the bottom of report page
        /// </summary>
        /// <param name="tempDoc">report document in XML format</param>
        /// <param name="currentPage">current page</param>
        /// <param name="maxPage">maximum pages in report</param>
        /// <param name="htmlFile">HTML file of report</param>
        /// <param name="htmlDirName">
        /// Directory where reports are kept (usefull only for first report page and is not required for other
        /// HTML report pages (should be String.empty for that))
        /// </param>
        public static void InsertHyperLink(XmlDocument tempDoc, int currentPage, int maxPage, string htmlFile, string htmlDirName)
        {
            if (null == tempDoc)
            {
                return;
            }

            // Example: "out/rep.html" gives "rep".
            string htmlBase = Path.GetFileNameWithoutExtension(htmlFile);//base for HTML file (without extension)
            string htmlBase2 = string.Empty;

            // With htmlDirName "out", page 1 links to "out/rep(2).html", while page 3 uses the
            // bare base and links to "rep(4).html".
            if (currentPage == 1 && string.Empty != htmlDirName)
            {
                htmlBase2 = htmlDirName + "/" + htmlBase;
            }
            else
            {
                htmlBase2 = htmlBase;
            }

            XmlNode rootElement = tempDoc.DocumentElement;
            XmlElement linksElement = tempDoc.CreateElement("HLinks");
            string tempStr = string.Empty;

            // Page 1 gets an empty back link, and page 2 goes back to the unnumbered first page
            // one level up. Page n above 2 goes back to "rep(n-1).html".
            if (2 == currentPage)
            {
                tempStr = @"../" + htmlBase + ".html";
            }
            else if (currentPage > 1)
            {
                tempStr = htmlBase2 + "(" + (currentPage - 1) + ").html";
            }
            else//currentPage<=1
            {
                tempStr = "";
            }

            string name = "backHLink";
            string value = tempStr;

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "firstPageIndex";
            value = "1";
            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "firstPageHyp";
            value = @"../" + htmlBase + ".html";
            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "backPage1Index";

            // The back slots show pages n-2 and n-1 only when they are above 1, since page 1 has
            // its own firstPage entries. For page 3, backPage1 is empty and backPage2 is 2.
            if (currentPage - 2 > 1)
            {
                value = (currentPage - 2).ToString();
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "backPage1Hyp";

            if (currentPage - 2 > 1)
            {
                value = htmlBase2 + "(" + (currentPage - 2) + ").html";
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "backPage2Index";

            if (currentPage - 1 > 1)
            {
                value = (currentPage - 1).ToString();
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "backPage2Hyp";

            if (currentPage - 1 > 1)
            {
                value = htmlBase2 + "(" + (currentPage - 1) + ").html";
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "currentPageIndex";
            value = currentPage.ToString();
            linksElement.AppendChild(createNode(tempDoc, name, value));


            name = "currentPageHyp";

            // Page 1 is the unnumbered file, so its own link matches firstPageHyp.
            if (currentPage > 1)
            {
                value = htmlBase2 + "(" + currentPage + ").html";
            }
            else
            {
                value = @"../" + htmlBase + ".html";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));
            name = "forwPage1Index";

            // The forward slots stop before maxPage, which has its own lastPage entries. On page 2
            // of 4, forwPage1 is 3 and forwPage2 is empty.
            if (currentPage + 1 < maxPage)
            {
                value = (currentPage + 1).ToString();
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "forwPage1Hyp";

            if (currentPage + 1 < maxPage)
            {
                value = htmlBase2 + "(" + (currentPage + 1) + ").html";
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "forwPage2Index";

            if (currentPage + 2 < maxPage)
            {
                value = (currentPage + 2).ToString();
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "forwPage2Hyp";

            if (currentPage + 2 < maxPage)
            {
                value = htmlBase2 + "(" + (currentPage + 2) + ").html";
            }
            else
            {
                value = "";
            }
            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "lastPageIndex";
            value = maxPage.ToString();
            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "lastPageHyp";
            // Always the numbered form, for example "rep(4).html" when maxPage is 4.
            value = htmlBase2 + "(" + maxPage + ").html";
            linksElement.AppendChild(createNode(tempDoc, name, value));

            name = "forwHLink";

            // Unlike the forward slots, this link can point at maxPage itself: page 3 of 4 links
            // to "rep(4).html", and the last page gets an empty link.
            if (currentPage < maxPage)
            {
                value = htmlBase2 + "(" + (currentPage + 1) + ").html";
            }
            else
            {
                value = "";
            }

            linksElement.AppendChild(createNode(tempDoc, name, value));
            rootElement.AppendChild(linksElement);
        }

        /// <summary>
        /// Each entry is an element holding one text node, even when the text is empty, so empty
        /// slots still appear as elements.
        /// </summary>
        private static XmlNode createNode(XmlDocument tempDoc, string tempNode, string tempText)
        {
            XmlElement element = tempDoc.CreateElement(tempNode);
            XmlText text = tempDoc.CreateTextNode(tempText);
            element.AppendChild(text);

            return element;
        }
        #endregion
    }
}
