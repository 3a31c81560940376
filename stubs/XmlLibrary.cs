// Stand-in for the portal's XML library: the W3C DOM (org.w3c.dom) over System.Xml, its reader and
// com.tellenix_systemes.xmlparser.xmlutils.XMLWriter; only the members that the servlet calls.

using System;

namespace org.w3c.dom
{
    public class Node
    {
        protected System.Xml.XmlNode node;

        protected Node(System.Xml.XmlNode iNode)
        {
            node = iNode;
        }

        /// <summary>
        /// Each call makes a new wrapper, so the same node read twice is two objects, where a W3C
        /// DOM gives back one.
        /// </summary>
        public static Node wrap(System.Xml.XmlNode iNode)
        {
            if (iNode == null)
            {
                return null;
            }
            if (iNode is System.Xml.XmlElement)
            {
                return new Element(iNode);
            }
            if (iNode is System.Xml.XmlProcessingInstruction)
            {
                return new ProcessingInstruction(iNode);
            }
            return new Node(iNode);
        }

        // As in the W3C DOM, the XML declaration is no child of the document.
        public virtual Node getFirstChild()
        {
            System.Xml.XmlNode child = node.FirstChild;
            if (child is System.Xml.XmlDeclaration)
            {
                child = child.NextSibling;
            }
            return wrap(child);
        }

        /// <summary>
        /// On the document this list still holds the XML declaration, which getFirstChild skips and
        /// the W3C DOM does not have.
        /// </summary>
        public virtual NodeList getChildNodes()
        {
            return new NodeList(node.ChildNodes);
        }

        /// <summary>
        /// Whitespace-only text gives 13 or 14 here, the System.Xml values, where the W3C DOM gives
        /// TEXT_NODE, 3.
        /// </summary>
        public virtual int getNodeType()
        {
            return (int) node.NodeType;
        }

        public virtual String getNodeValue()
        {
            return node.Value;
        }

        public virtual void setNodeValue(String iValue)
        {
            node.Value = iValue;
        }
    }

    public class Element : Node
    {
        internal Element(System.Xml.XmlNode iNode) : base(iNode)
        {
        }

        public virtual String getAttribute(String iName)
        {
            return ((System.Xml.XmlElement) node).GetAttribute(iName);
        }
    }

    public class ProcessingInstruction : Node
    {
        internal ProcessingInstruction(System.Xml.XmlNode iNode) : base(iNode)
        {
        }

        public virtual String getData()
        {
            return ((System.Xml.XmlProcessingInstruction) node).Data;
        }

        public virtual void setData(String iData)
        {
            ((System.Xml.XmlProcessingInstruction) node).Data = iData;
        }
    }

    public class Document : Node
    {
        public Document(System.Xml.XmlDocument iDocument) : base(iDocument)
        {
        }

        public virtual NodeList getElementsByTagName(String iName)
        {
            return new NodeList(((System.Xml.XmlDocument) node).GetElementsByTagName(iName));
        }

        internal System.Xml.XmlElement getDocumentElement()
        {
            return ((System.Xml.XmlDocument) node).DocumentElement;
        }
    }

    public class NodeList
    {
        private System.Xml.XmlNodeList list;

        internal NodeList(System.Xml.XmlNodeList iList)
        {
            list = iList;
        }

        public virtual int getLength()
        {
            return list.Count;
        }

        public virtual Node item(int index)
        {
            return Node.wrap(list.Item(index));
        }
    }
}

namespace com.tellenix_systemes.xmlparser.xmlutils
{
    public class XMLReader
    {
        // Builds the document that the string holds; System.Xml.XmlException where it is no XML.
        public static org.w3c.dom.Document parse(String iXml)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.PreserveWhitespace = true;
            document.LoadXml(iXml);
            return new org.w3c.dom.Document(document);
        }
    }

    public class XMLWriter
    {
        private java.io.OutputStream output;

        public XMLWriter(java.io.OutputStream iOutput)
        {
            output = iOutput;
        }

        // Writes the root element, and nothing that stands before it.
        public virtual void print(org.w3c.dom.Document iDocument)
        {
            sbyte[] bytes = com.ms.vjsharp.lang.StringImpl.getBytes(iDocument.getDocumentElement().OuterXml);
            output.write(bytes, 0, bytes.Length);
            output.flush();
        }
    }
}
