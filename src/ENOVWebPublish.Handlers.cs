/*
 * Answers the viewer's query and extraction requests from the vault, plus the parsing and file
 * lookup they share. Requests arrive as parsed documents whose FileBase64 elements carry base64
 * files by Name. handleQuery turns the UIDList file into UIDs and lists the matching WECs as
 * escaped XML. handleExtraction returns the saved results of the WEC whose UID text equals the UID
 * file. Both read WECServices.listWECs afresh on each call.
 */
using System;
using System.Text;

namespace com.tellenix_systemes.enovwebpublishservlet
{
    public partial class ENOVWebPublish
    {
        /// <summary>
        /// Gives null both when there is no XML and when XMLReader.parse throws, with the reason
        /// only on standard error, so every caller has to test for null.
        /// </summary>
        public virtual org.w3c.dom.Document parse(String iXml)
        {
            if (iXml == null)
            {
                Console.Error.WriteLine("ERROR ENOVWebPublishServlet : no XML to parse");
                return null;
            }
            try
            {
                return com.tellenix_systemes.xmlparser.xmlutils.XMLReader.parse(iXml);
            }
            catch (System.Exception e)
            {
                Console.Error.WriteLine("ERROR ENOVWebPublishServlet : " + e.Message);
                return null;
            }
        }

        // UIDList: the UIDs of the documents that the viewer shows, one a line.
        public virtual String[] retreiveMetadata(sbyte[] uidlist)
        {
            // Example: the bytes of "other\r\nX\n" give ["other", "X"]; RemoveEmptyEntries drops
            // the empty piece between \r and \n and, with TrimEntries, any line of blanks.
            return com.ms.vjsharp.lang.StringImpl.createString(uidlist, utf8).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        // Lists each WEC of the vault whose metadata holds one of the request's UIDList.
        public virtual sbyte[] handleQuery(org.w3c.dom.Document doc)
        {
            sbyte[] uidlist = getFile(doc, "UIDList");
            String[] uids = (uidlist != null) ? retreiveMetadata(uidlist) : new String[0];
            StringBuilder results = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><QUERYRESULTS>");
            foreach (System.Collections.Generic.KeyValuePair<com.tellenix_systemes.PPRNBbase.uid.PortalUID, com.tellenix_systemes.PPRNBregistry.wec.WEC> entry in com.tellenix_systemes.PPRNBregistry.wec.WECServices.listWECs())
            {
                String[] metadata = entry.Value.getMetadata();
                // Matching is exact and ordinal, and a WEC is listed once however many of its
                // metadata entries match; WECs without metadata are passed over.
                if (metadata != null && Array.Exists(metadata, uid => Array.IndexOf(uids, uid) >= 0))
                {
                    // Escape covers quotes, ampersands and angle brackets in the values; a null
                    // name escapes to null and appends nothing, giving name="".
                    results.Append("<WEC uid=\"").Append(System.Security.SecurityElement.Escape(entry.Key.ToString()));
                    results.Append("\" type=\"").Append(System.Security.SecurityElement.Escape(entry.Value.getType()));
                    results.Append("\" name=\"").Append(System.Security.SecurityElement.Escape(entry.Value.getName())).Append("\"/>");
                }
            }
            results.Append("</QUERYRESULTS>");
            return com.ms.vjsharp.lang.StringImpl.getBytes(results.ToString(), utf8);
        }

        // The saved results of the WEC that the request's UID names; nothing where the vault doesn't hold it.
        public virtual sbyte[] handleExtraction(org.w3c.dom.Document doc)
        {
            sbyte[] uid = getFile(doc, "UID");
            if (uid != null)
            {
                // Trim lets the UID file end in a newline; the comparison with the key's text is
                // ordinal and case-sensitive.
                String wanted = com.ms.vjsharp.lang.StringImpl.createString(uid, utf8).Trim();
                foreach (System.Collections.Generic.KeyValuePair<com.tellenix_systemes.PPRNBbase.uid.PortalUID, com.tellenix_systemes.PPRNBregistry.wec.WEC> entry in com.tellenix_systemes.PPRNBregistry.wec.WECServices.listWECs())
                {
                    if (entry.Key.ToString() == wanted)
                    {
                        return entry.Value.getResults();
                    }
                }
            }
            return new sbyte[0];
        }

        private sbyte[] getFile(org.w3c.dom.Document doc, String iName)
        {
            org.w3c.dom.NodeList files = doc.getElementsByTagName("FileBase64");
            for (int i = 0; i < files.getLength(); i++)
            {
                org.w3c.dom.Element file = (org.w3c.dom.Element) files.item(i);
                // Only the first FileBase64 with exactly that Name and some child counts; an empty
                // element is skipped, so a later one of the same name can still be used.
                if ((String.Compare(iName, file.getAttribute("Name")) == 0) && (file.getFirstChild() != null))
                {
                    return com.tellenix_systemes.catjsystem.catjsysso.CATBase64Utils.decode(file.getFirstChild().getNodeValue());
                }
            }
            return null;
        }
    }
}
