/*
 * Reads a POST body, decodes it with HuffmanDecoder and parses it as XML, then acts on the suffix
 * of the ArchiveName element. Two suffixes make it write the bytes from handleQuery or
 * handleExtraction back as the response. Three others make it build a result document from the
 * Base64 FileBase64 entries and save it through WECServices.saveAndBookmarkWEC. On those save
 * paths, the header entries (title, creator, date, UID list, viewer type) are kept apart, and
 * every other entry is appended inside a BOOKMARKEDDATA root. The remaining methods rewrite file
 * contents so that file references become values looked up by file name in a Hashtable;
 * ChangePublishSrc uses chgRepresentationPath and toString for this.
 */
#region Microsoft.VisualJ.Upgrade 20011001

using System;
using System.Text;

#endregion Microsoft.VisualJ.Upgrade 20011001

namespace com.tellenix_systemes.enovwebpublishservlet
{
    public partial class ENOVWebPublish : com.tellenix_systemes.catjsystem.CATServlet
    {
        /// <summary>
        /// Charset name used to turn the title, creator and date bytes into strings and to encode
        /// the specification text.
        /// </summary>
        private static String utf8 = "utf-8";

        /// <summary>
        /// Request kinds chosen from the ArchiveName suffix; the local requestType stays 0 until
        /// one of these is picked.
        /// </summary>
        private const int ANNOTATION = 1;
        private const int PUBLISH = 2;
        private const int BOOKMARK = 3;
        private String DOCID = "";
        private String WSID = "";
        private com.tellenix_systemes.catjwsinfra.SessionToken session = null;


        /// <summary>
        /// Handles one servlet request; only a POST with a positive content length does any work,
        /// and every other request returns without writing a response.
        /// </summary>
        public override void request(String iPathInfo, com.tellenix_systemes.catjsystem.CATSession iSession, com.tellenix_systemes.catjsystem.CATServletRequest iRequest)
        {
            Console.WriteLine("ENOVWebPublishServlet REQUEST");
            
            if (iRequest == null)
            {
                Console.Error.WriteLine("ERROR ENOVWebPublishServlet : CATServletRequest NULL");
                return;
            }
            if (String.Compare(iRequest.getMethod(), "POST") == 0)
            {
                if (iRequest.getContentLength() > 0)
                {
                    long time1= System.Environment.TickCount;
                    java.io.InputStream input = iRequest.getInput();
                    int contentLength = iRequest.getContentLength();
                    java.io.ByteArrayOutputStream received = new java.io.ByteArrayOutputStream();
                    sbyte[] chunk = new sbyte[2048];
                    int bytesread = 0, bytesreadtemp = 0;
                    // Reads at most the remaining byte count per call, in chunks of up to 2048
                    // bytes; for example, a length of 5000 read in full chunks takes 2048, 2048
                    // and then 904 bytes, and a negative read ends the loop early.
                    while (bytesread < contentLength)
                    {
                        bytesreadtemp = input.read(chunk, 0, Math.Min(chunk.Length, contentLength - bytesread));
                        if (bytesreadtemp < 0)
                        {
                            break;
                        }
                        received.write(chunk, 0, bytesreadtemp);
                        bytesread += bytesreadtemp;
                    }
                    // A body that ended before Content-Length bytes arrived is logged and dropped,
                    // so partial uploads are never decoded.
                    if (bytesread < contentLength)
                    {
                        Console.Error.WriteLine("ERROR ENOVWebPublishServlet : request body shorter than Content-Length");
                        return;
                    }
                    sbyte[] buffer = received.toByteArray();
                    String chaine = null;
                    try
                    {
                        com.tellenix_systemes.enovtranslationservices.comp.HuffmanDecoder hd = new com.tellenix_systemes.enovtranslationservices.comp.HuffmanDecoder();
                        // If decoding throws IOException, only the message is printed and chaine
                        // stays null when it reaches parse.
                        chaine = hd.decodeString(buffer);
                    }
                    catch (java.io.IOException e)
                    {
                        Console.WriteLine(e.getMessage());
                    }
                    org.w3c.dom.Document doc = parse(chaine);
                    if (doc != null)
                    {
                        org.w3c.dom.NodeList archivenameNodeList = doc.getElementsByTagName("ArchiveName");
                        // Only the first ArchiveName element counts, and its name is the value of
                        // that element's first child node; a missing element or child leaves
                        // archiveName null.
                        org.w3c.dom.Element element = (org.w3c.dom.Element) archivenameNodeList.item(0);
                        org.w3c.dom.Node archiveNameNode = (element != null) ? element.getFirstChild() : null;
                        String archiveName = (archiveNameNode != null) ? archiveNameNode.getNodeValue() : null;
                        int requestType = 0;

                        // The suffix picks the path, for example "x.wva" gives ANNOTATION; the
                        // query and extraction suffixes reply and return at once, so only the
                        // three save kinds reach the code below.
                        if (archiveName != null)
                        {
                            if (archiveName.EndsWith("wva"))
                            {
                                requestType = ANNOTATION;
                            }
                            else if (archiveName.EndsWith("wvp"))
                            {
                                requestType = PUBLISH;
                            }
                            else if (archiveName.EndsWith("wvb"))
                            {
                                requestType = BOOKMARK;
                            }
                            else if (archiveName.EndsWith("wvq"))
                            {
                                sbyte[] queryResults = handleQuery(doc);
                                // The content length is set before the output stream is fetched
                                // and written, and the stream is flushed and closed before
                                // returning.
                                iRequest.setContentLength(queryResults.Length);
                                java.io.OutputStream output = iRequest.getOutput();
                                output.write(queryResults, 0, queryResults.Length);
                                output.flush();
                                output.close();
                                return;
                            }
							else if (archiveName.EndsWith("wve"))
							{
								sbyte[] queryResults = handleExtraction(doc);
								iRequest.setContentLength(queryResults.Length);
								java.io.OutputStream output = iRequest.getOutput();
								output.write(queryResults, 0, queryResults.Length);
								output.flush();
								output.close();
								return;
							}
							else
                            {
                                Console.Error.WriteLine("Error : unknown ArchiveName : " + archiveName);
                                return;
                            }
                        }
                        else
                        {
                            Console.Error.WriteLine("Error : unknown ArchiveName : " + archiveName);
                            return;
                        }

                        // Each FileBase64 element carries one file, named by its Name attribute
                        // and stored as Base64 text in its first child; elements with no child
                        // node are skipped.
                        org.w3c.dom.NodeList metadatasNodeList = doc.getElementsByTagName("FileBase64");
                        int nbmetadatas = metadatasNodeList.getLength();
                        // The merged document starts as an XML declaration plus an opening
                        // BOOKMARKEDDATA tag; entry contents are appended to it as raw bytes.
                        String xmlcontent = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><BOOKMARKEDDATA>";
                        sbyte[] wec = com.ms.vjsharp.lang.StringImpl.getBytes(xmlcontent);
                        sbyte[] uidlist = null;
                        sbyte[] title = null;
                        sbyte[] creator = null;
                        sbyte[] date = null;
                        // Stays true unless a ViewerType entry starts with the character '2'; it
                        // only affects the BOOKMARK and ANNOTATION type names.
                        bool is3D = true;

                        org.w3c.dom.Node node;
                        org.w3c.dom.Node metadata;
                        String value;
                        String name;
                        for (int i = 0;i < nbmetadatas;i++)
                        {
                            node = metadatasNodeList.item(i);
                            metadata = node.getFirstChild();
                            value = (metadata != null) ? metadata.getNodeValue() : null;
                            element = (org.w3c.dom.Element) node;
                            name = element.getAttribute("Name");
                            if (value != null)
                            {
                                // Every entry is Base64-decoded before its name is checked,
                                // including the three names that are then skipped.
                                sbyte[] buf = com.tellenix_systemes.catjsystem.catjsysso.CATBase64Utils.decode(value);

                                if (String.Compare("ENOVIAWebProperties.xml", name) == 0)
                                {
                                    continue;
                                }
                                if (String.Compare("WebViewer.js", name) == 0)
                                {
                                    continue;
                                }
                                if (String.Compare("Publish.wvp", name) == 0)
                                {
                                    continue;
                                }
                                if (String.Compare("ViewerType", name) == 0)
                                {
                                    // A ViewerType value such as "2" selects the 2D variants
                                    // "wvb2d" or "wva2d"; any other first byte leaves the 3D
                                    // variants.
                                    if (buf[0] == '2')
                                    {
                                        is3D = false;
                                    }
                                    continue;
                                }
                                else if (String.Compare("UIDList", name) == 0)
                                    uidlist = buf;
                                else if (String.Compare("AnnotHeaderName", name) == 0)
                                    title = buf;
                                else if (String.Compare("AnnotHeaderCreator", name) == 0)
                                    creator = buf;
                                else if (String.Compare("AnnotHeaderDate", name) == 0)
                                    date = buf;
                                else
                                {
                                    Console.WriteLine("adding object to WEC : " + name);
                                    // Drops a leading XML declaration so the entry can sit inside
                                    // the root, for example "<?xml version="1.0"?><A/>" appends
                                    // only "<A/>"; an entry with no '>' after the start ends with
                                    // now_pos equal to its length and appends nothing.
                                    int now_pos = 0;
                                    if ((buf.Length > 1) && (buf[0] == '<') && (buf[1] == '?'))
                                    {
                                        while ((now_pos < buf.Length - 1) && (buf[now_pos] != '>'))
                                        {
                                            now_pos++;
                                        }
                                        now_pos++;
                                    }
                                    // Grows the document by copying into a new array each time, so
                                    // appending n entries copies the earlier bytes n times.
                                    int length1 = wec.Length + buf.Length - now_pos;
                                    sbyte[] tmp = new sbyte[length1];
                                    Array.Copy(wec, 0, tmp, 0, wec.Length);
                                    Array.Copy(buf, now_pos, tmp, wec.Length, buf.Length - now_pos);
                                    wec = tmp;
                                }
                            }

                        }
                        // Closes the BOOKMARKEDDATA root opened at the start of the document.
                        sbyte[] end = new sbyte[]{(sbyte) ('<'), (sbyte) ('/'), (sbyte) ('B'), (sbyte) ('O'), (sbyte) ('O'), (sbyte) ('K'), (sbyte) ('M'), (sbyte) ('A'), (sbyte) ('R'), (sbyte) ('K'), (sbyte) ('E'), (sbyte) ('D'), (sbyte) ('D'), (sbyte) ('A'), (sbyte) ('T'), (sbyte) ('A'), (sbyte) ('>')};
                        sbyte[] wecTmp = wec;
                        int length = wec.Length + end.Length;
                        wec = new sbyte[length];
                        Array.Copy(wecTmp, 0, wec, 0, wecTmp.Length);
                        Array.Copy(end, 0, wec, wecTmp.Length, end.Length);


                        // Marks the end of reading and assembly; the time until time3 covers only
                        // the save.
                        long time2= System.Environment.TickCount;

                        if ((wec != null) || (title != null))
                        {
                            try
                            {
                                com.tellenix_systemes.PPRNBregistry.wec.WEC myWec = null;

                                // Chooses the object type string and its name and description from
                                // the request kind; BOOKMARK names carry the current time, and
                                // ANNOTATION uses the decoded title when one exists.
                                switch (requestType) {
                                    case BOOKMARK: 
                                        if(is3D == true)
                                          myWec = new com.tellenix_systemes.PPRNBregistry.wec.WEC("wvb3d");
                                        else
                                          myWec = new com.tellenix_systemes.PPRNBregistry.wec.WEC("wvb2d");
                                        java.util.Calendar newCalendar = java.util.Calendar.getInstance();
                                        myWec.setName("Bookmarked viewer "+newCalendar.getTime().ToString());
                                        myWec.setDescription("Bookmarked viewer");
                                        break;
                                    case ANNOTATION: 
                                        if(is3D == true) 
                                          myWec = new com.tellenix_systemes.PPRNBregistry.wec.WEC("wva");
                                        else
                                          myWec = new com.tellenix_systemes.PPRNBregistry.wec.WEC("wva2d");
                                        if (title != null)
                                            myWec.setName(com.ms.vjsharp.lang.StringImpl.createString(title, utf8));
                                        myWec.setDescription("Annotation");
                                        break;
                                    case PUBLISH: 
                                        myWec = new com.tellenix_systemes.PPRNBregistry.wec.WEC("wvp");
                                        myWec.setName("Publish");
                                        myWec.setDescription("Publish");
                                        break;
                                    default: 
                                        Console.Error.WriteLine ("Unknown requestType : " + requestType);
                                        return;
                                }

                                // The merged document becomes the object's results, and the UID
                                // list entry, if present, is turned into metadata through
                                // retreiveMetadata.
                                if (wec != null)
                                    myWec.setResults(iSession, wec);
                                if (uidlist != null)
                                    myWec.setMetadata(retreiveMetadata(uidlist));
                                
                                if (title != null)
                                {
                                    // The specification is a single RESULT element built as text,
                                    // with name, creator and date attributes; values from the
                                    // upload are XML-escaped with SecurityElement.Escape.
                                    StringBuilder specs = new StringBuilder ("<RESULT name=\"");
                                    specs.Append(System.Security.SecurityElement.Escape(com.ms.vjsharp.lang.StringImpl.createString(title, utf8)));
                                    specs.Append("\" creator=\"");
                                    // A missing creator falls back to the current session's user
                                    // id, and a missing date falls back to the current time.
                                    if (creator != null)
                                        specs.Append(System.Security.SecurityElement.Escape(com.ms.vjsharp.lang.StringImpl.createString(creator, utf8)));
                                    else
                                        specs.Append(com.tellenix_systemes.catjsystem.CATSession.getCurrentSession().getUserID());	
                                    specs.Append("\" date=\"");
                                    if (date != null)
                                        specs.Append(System.Security.SecurityElement.Escape(com.ms.vjsharp.lang.StringImpl.createString(date, utf8)));
                                        
                                    else
                                    {
                                        java.util.Calendar newCalendar = java.util.Calendar.getInstance();
                                        specs.Append(newCalendar.getTime().ToString());
                                    }
                                    specs.Append("\">");
                                    
                                    myWec.setSpecifications (iSession, com.ms.vjsharp.lang.StringImpl.getBytes(specs.ToString(), utf8));
                                }
                                // Saving also bookmarks the object; the returned PortalUID is only
                                // logged, and nothing is written back to the client.
                                com.tellenix_systemes.PPRNBbase.uid.PortalUID retour = com.tellenix_systemes.PPRNBregistry.wec.WECServices.saveAndBookmarkWEC (iSession, myWec);
                                Console.WriteLine("UID of stored WEC :" + retour);
                            }
                            catch (com.tellenix_systemes.PPRNBregistry.wec.WECException e)
                            {
                                e.printStackTrace();
                            }
                            catch (System.Exception ex)
                            {
                                com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(ex).printStackTrace();
                            }
                        }
                        long time3= System.Environment.TickCount;
                        // The first figure spans from before the body was read to the end of
                        // document assembly, in TickCount milliseconds.
                        Console.WriteLine("Time to create wec datas : " + (time2 - time1));
                        Console.WriteLine("Time to save wec in vault : " + (time3 - time2));
                    }

                }
            }
        }

        /// <summary>
        /// Parses the bytes as XML, sets the first child of every element with either of the two
        /// fixed tag names to the table value for its fixed key, and serializes the result.
        /// </summary>
        public virtual sbyte[] chgENOVWebProperties(java.util.Hashtable vaultIdTable, sbyte[] fileStream)
        {
            String origin = com.ms.vjsharp.lang.StringImpl.createString(fileStream);
            org.w3c.dom.Document doc = parse(origin);
            if (doc != null)
            {
                org.w3c.dom.NodeList node = doc.getElementsByTagName("ENOVIAWebVersion");
                int nbnode = node.getLength();
                for (int i = 0; i < nbnode; i++)
                {
                    org.w3c.dom.Node xRoot = node.item(i);
                    org.w3c.dom.Node sessionNode = xRoot.getFirstChild();
                    // Each matching element must have a first child, because its value is
                    // overwritten in place.
                    sessionNode.setNodeValue((String) vaultIdTable.get("ENOVIAWebViewerVersion.txt"));
                }

                org.w3c.dom.NodeList node2 = doc.getElementsByTagName("ENOVIAWebViewerToolbars");
                nbnode = node2.getLength();
                for (int i = 0; i < nbnode; i++)
                {
                    org.w3c.dom.Node xRoot = node2.item(i);
                    org.w3c.dom.Node sessionNode = xRoot.getFirstChild();
                    sessionNode.setNodeValue((String) vaultIdTable.get("ENOVIAWebToolbars.xml"));
                }
            }
            return com.ms.vjsharp.lang.StringImpl.getBytes(toString(doc));
        }

        /// <summary>
        /// Swaps file references in script text for table values: the first and last occurrences of
        /// the jar name, then the first occurrence of the relative properties path.
        /// </summary>
        public virtual sbyte[] chgJavaScript(java.util.Hashtable vaultIdTable, sbyte[] fileStream)
        {
            String origin = com.ms.vjsharp.lang.StringImpl.createString(fileStream);
            String pattern1 = "ENOVIAWebViewer.jar";
            // Each pattern must be present, since an IndexOf result of -1 makes Substring throw; a
            // missing table key puts an empty string in place of the reference.
            String within = origin.Substring(0, origin.IndexOf(pattern1));
            Console.WriteLine(within);
            String after = origin.Substring(origin.IndexOf(pattern1) + pattern1.Length);
            Console.WriteLine(after);
            origin = within + vaultIdTable.get(pattern1) + after;
            Console.WriteLine(origin);
            // The search runs again on the already-rewritten text, so the last occurrence is found
            // after the first one has been replaced.
            within = origin.Substring(0, origin.LastIndexOf(pattern1));
            after = origin.Substring(origin.LastIndexOf(pattern1) + pattern1.Length);
            origin = within + vaultIdTable.get(pattern1) + after;
            String pattern2 = "./ENOVIAWebProperties.xml";
            within = origin.Substring(0, origin.IndexOf(pattern2));
            Console.WriteLine(within);
            after = origin.Substring(origin.IndexOf(pattern2) + pattern2.Length);
            Console.WriteLine(after);
            // This lookup uses the bare file name, not the "./" path that was matched.
            origin = within + vaultIdTable.get("ENOVIAWebProperties.xml") + after;
            Console.WriteLine(origin);
            return com.ms.vjsharp.lang.StringImpl.getBytes(origin);
        }

        /// <summary>
        /// Rewrites the stylesheet href in the leading processing instruction and the Path values
        /// under Image and Viewer elements, replacing each with the table value for its file name.
        /// </summary>
        public virtual sbyte[] ChangePublishSrc(java.util.Hashtable vaultIdTable, sbyte[] fileStream)
        {
            String processing = null;

            String origin = com.ms.vjsharp.lang.StringImpl.createString(fileStream);
            org.w3c.dom.Document doc = parse(origin);
            if (doc != null)
            {
                org.w3c.dom.Node node = doc.getFirstChild();
                int type = node.getNodeType();
                // Node type 7 is the DOM processing-instruction type, so only a document whose
                // first node is an instruction gets its href rewritten.
                if (type == 7)
                {
                    org.w3c.dom.ProcessingInstruction pi = null;
                    if (node is org.w3c.dom.ProcessingInstruction)
                    {
                        pi = (org.w3c.dom.ProcessingInstruction) node;
                        {
                            String data = pi.getData();
                            const String piname1 = "href=\"";
                            const String piname2 = "\"";
                            const String seperator = "\\";

                            // Example: the data type="text/xsl" href="C:\dir\s.xsl" keeps the
                            // prefix type="text/xsl" href=", takes s.xsl as the file name after
                            // the last backslash, and becomes type="text/xsl" href="value", where
                            // value is the table entry for s.xsl.
                            processing = data.Substring(0, data.LastIndexOf(piname1) + piname1.Length);

                            data = data.Substring(data.LastIndexOf(piname1) + piname1.Length, data.LastIndexOf(piname2) - (data.LastIndexOf(piname1) + piname1.Length));

                            String filename = data.Substring(data.LastIndexOf(seperator) + 1);

                            processing = processing + vaultIdTable.get(filename) + '"';
                            pi.setData(processing);
                        }
                    }
                }

                org.w3c.dom.NodeList image = doc.getElementsByTagName("Image");
                chgRepresentationPath(image, vaultIdTable);
                org.w3c.dom.NodeList viewer = doc.getElementsByTagName("Viewer");
                chgRepresentationPath(viewer, vaultIdTable);
            }
            // After serialization, an xml-stylesheet instruction built from the rewritten data is
            // inserted as text before the first "<Publish"; the text must contain "<Publish", or
            // Substring receives -1.
            String newOrigin = toString(doc);
            String piInsert = "<Publish";
            String publishiString = newOrigin.Substring(0, newOrigin.IndexOf(piInsert));
            String publishiEnd = newOrigin.Substring(newOrigin.IndexOf(piInsert));
            if (processing != null)
                newOrigin = publishiString + "<?xml-stylesheet " + processing + "?>" + publishiEnd;
            return com.ms.vjsharp.lang.StringImpl.getBytes(newOrigin);
        }

        /// <summary>
        /// For each node in the list, finds the element children whose name attribute is "Path" and
        /// replaces their text with the table value for the file name.
        /// </summary>
        public virtual void chgRepresentationPath(org.w3c.dom.NodeList list, java.util.Hashtable vaultIdTable)
        {
            int nbnode = list.getLength();
            for (int i = 0; i < nbnode; i++)
            {
                org.w3c.dom.Node xRoot = list.item(i);
                org.w3c.dom.NodeList att = xRoot.getChildNodes();
                int nbNode = att.getLength();
                for (int j = 0; j < nbNode; j++)
                {
                    org.w3c.dom.Node att1 = att.item(j);
                    int type = att1.getNodeType();
                    // Type 1 is the DOM element type; text and other child nodes are ignored.
                    if (type == 1)
                    {
                        org.w3c.dom.Element att2 = (org.w3c.dom.Element) att1;

                        if ("Path".Equals(att2.getAttribute("name")))
                        {
                            const String seperator = "/";
                            org.w3c.dom.Node text = att2.getFirstChild();
                            String fullpath = text.getNodeValue();
                            Console.WriteLine("Path=" + fullpath);
                            // The file name is the text after the last '/', for example
                            // "models/p/a.cgr" gives "a.cgr", and a path with no '/' is used
                            // whole.
                            String filename = fullpath.Substring(fullpath.LastIndexOf(seperator) + 1);
                            Console.WriteLine("Name=" + filename);
                            text.setNodeValue((String) vaultIdTable.get(filename));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the document with XMLWriter into an in-memory byte stream and returns that
        /// stream's string form.
        /// </summary>
        public virtual String toString(org.w3c.dom.Document doc)
        {
            java.io.ByteArrayOutputStream bytes = new java.io.ByteArrayOutputStream();
            com.tellenix_systemes.xmlparser.xmlutils.XMLWriter writer = new com.tellenix_systemes.xmlparser.xmlutils.XMLWriter(bytes);
            writer.print(doc);
            return bytes.ToString();
        }
    }

}
