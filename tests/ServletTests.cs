/*
 * Drives ENOVWebPublish the way the host does and checks the outcome in the vault. A request body
 * is XML of base64 FileBase64 entries, zlib-coded and POSTed through request; file feeds body,
 * body feeds zlib, zlib feeds post. The vault is static and lasts the whole run, so each test that
 * saves draws a fresh Guid as its document UID and finds its own WECs with saved. savePublish
 * joins post and saved to hand a vault UID to the query, extraction and action tests.
 */
using System;
using Xunit;

namespace com.tellenix_systemes.enovwebpublishservlet.tests
{
    public class ServletTests
    {
        // A FileBase64 entry of a request, as the viewer writes it.
        private static String file(String name, String content)
        {
            // The content is base64 of its UTF-8 bytes and so may hold anything, but the name goes
            // in raw and must not hold a quote or angle bracket.
            return "<FileBase64 Name=\"" + name + "\">" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(content)) + "</FileBase64>";
        }

        private static byte[] body(String archiveName, params String[] files)
        {
            // The archive name goes in raw; its extension (.wva, .wvb, .wvp, .wvq, .wve) is what
            // the tests vary to choose how the servlet treats the request.
            return System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Request><ArchiveName>" + archiveName + "</ArchiveName>" + String.Concat(files) + "</Request>");
        }

        // Huffman-codes the body as the viewer does (zlib).
        private static byte[] zlib(byte[] plain)
        {
            System.IO.MemoryStream coded = new System.IO.MemoryStream();
            // The deflate tail and Adler-32 trailer are written only when the ZLibStream is
            // disposed, so coded is read after the using block; MemoryStream.ToArray still works
            // once it is closed.
            using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(coded, System.IO.Compression.CompressionLevel.Optimal))
            {
                z.Write(plain, 0, plain.Length);
            }
            return coded.ToArray();
        }

        // POSTs the bytes to the servlet as the host does, with that Content-Length; returns the response.
        private static String post(byte[] bytes, int contentLength)
        {
            java.io.ByteArrayOutputStream response = new java.io.ByteArrayOutputStream();
            // The Content-Length is passed apart from the bytes so a test can claim more bytes
            // than the stream holds.
            new ENOVWebPublish().request("/", com.tellenix_systemes.catjsystem.CATSession.getCurrentSession(), new com.tellenix_systemes.catjsystem.CATServletRequest("POST", contentLength, new java.io.InputStream(new System.IO.MemoryStream(bytes)), response));
            return response.ToString();
        }

        private static String post(String archiveName, params String[] files)
        {
            byte[] coded = zlib(body(archiveName, files));
            // Here the Content-Length matches the coded length.
            return post(coded, coded.Length);
        }

        // The WECs that the vault holds for that document UID.
        private static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<com.tellenix_systemes.PPRNBbase.uid.PortalUID, com.tellenix_systemes.PPRNBregistry.wec.WEC>> saved(String docUid)
        {
            // Scans the whole vault for an exact docUid among each WEC's metadata; WECs with null
            // metadata are skipped.
            return com.tellenix_systemes.PPRNBregistry.wec.WECServices.listWECs().FindAll(e => e.Value.getMetadata() != null && Array.IndexOf(e.Value.getMetadata(), docUid) >= 0);
        }

        private static String text(sbyte[] bytes)
        {
            return com.ms.vjsharp.lang.StringImpl.createString(bytes);
        }

        private static com.tellenix_systemes.PPRNBbase.uid.PortalUID savePublish(String docUid)
        {
            post("doc.wvp", file("UIDList", "other\n" + docUid + "\n"), file("Publish.wvp", "<Publish/>"), file("WebViewer.js", "js"), file("ENOVIAWebProperties.xml", "<P/>"), file("Part.xml", "<?xml version=\"1.0\"?><Part/>"));
            // Indexing the first match throws when nothing was saved, so a failing publish save
            // fails every test built on this helper.
            return saved(docUid)[0].Key;
        }

        [Fact]
        public void savesAnAnnotationWithItsHeader()
        {
            String doc = Guid.NewGuid().ToString();
            // The header name holds a quote, an ampersand and angle brackets so the test can see
            // them escaped in the specifications yet raw in getName.
            post("doc.wva", file("UIDList", doc), file("ViewerType", "2D"), file("AnnotHeaderName", "Note \"A\" & <B>"), file("AnnotHeaderCreator", "ann"), file("AnnotHeaderDate", "today"), file("Markup.xml", "<?xml version=\"1.0\"?><Markup/>"));
            com.tellenix_systemes.PPRNBregistry.wec.WEC wec = Assert.Single(saved(doc)).Value;
            // ViewerType 2D gives type wva2d; the second request below, without ViewerType, gives
            // plain wva.
            Assert.Equal("wva2d", wec.getType());
            Assert.Equal("Note \"A\" & <B>", wec.getName());
            Assert.Equal("<RESULT name=\"Note &quot;A&quot; &amp; &lt;B&gt;\" creator=\"ann\" date=\"today\">", text(wec.getSpecifications()));
            // Only the root of Markup.xml lands inside BOOKMARKEDDATA; its own declaration is
            // dropped.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><BOOKMARKEDDATA><Markup/></BOOKMARKEDDATA>", text(wec.getResults()));

            String doc3d = Guid.NewGuid().ToString();
            post("doc.wva", file("UIDList", doc3d), file("AnnotHeaderName", "Note"));
            wec = Assert.Single(saved(doc3d)).Value;
            Assert.Equal("wva", wec.getType());
            // With no creator or date files the specification falls back to the running user and
            // today's short date; StartsWith checks only that far.
            Assert.StartsWith("<RESULT name=\"Note\" creator=\"" + Environment.UserName + "\" date=\"" + DateTime.Now.ToString("d"), text(wec.getSpecifications()));
        }

        [Fact]
        public void savesABookmark()
        {
            String doc = Guid.NewGuid().ToString();
            post("doc.wvb", file("UIDList", doc), file("View.xml", "<View/>"));
            com.tellenix_systemes.PPRNBregistry.wec.WEC wec = Assert.Single(saved(doc)).Value;
            // A bookmark without ViewerType is typed wvb3d, unlike an annotation, which stays wva.
            Assert.Equal("wvb3d", wec.getType());
            // The name's tail after "Bookmarked viewer " is left unchecked.
            Assert.StartsWith("Bookmarked viewer ", wec.getName());
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><BOOKMARKEDDATA><View/></BOOKMARKEDDATA>", text(wec.getResults()));
        }

        [Fact]
        public void savesAPublishWithoutItsViewerFiles()
        {
            String doc = Guid.NewGuid().ToString();
            savePublish(doc);
            com.tellenix_systemes.PPRNBregistry.wec.WEC wec = Assert.Single(saved(doc)).Value;
            Assert.Equal("wvp", wec.getType());
            Assert.Equal("Publish", wec.getName());
            // WebViewer.js and ENOVIAWebProperties.xml are not in the results; only Part.xml's
            // root is kept.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><BOOKMARKEDDATA><Part/></BOOKMARKEDDATA>", text(wec.getResults()));
        }

        [Fact]
        public void savesNothingFromABadRequest()
        {
            String doc = Guid.NewGuid().ToString();
            // An unknown extension.
            post("doc.zzz", file("UIDList", doc));
            byte[] coded = zlib(body("doc.wvp", file("UIDList", doc)));
            // A Content-Length ten bytes longer than the coded body.
            post(coded, coded.Length + 10);
            byte[] plain = body("doc.wvp", file("UIDList", doc));
            // A body sent without zlib coding.
            post(plain, plain.Length);
            // All three reuse the one document UID, so a save by any of them would show here.
            Assert.Empty(saved(doc));
        }

        [Fact]
        public void pointsAPublishAtItsVaultIds()
        {
            // Maps each file name the publish refers to onto the vault id the rewriters should put
            // in its place.
            java.util.Hashtable ids = new java.util.Hashtable();
            ids["Publish.xsl"] = "V1";
            ids["img.png"] = "V2";
            ids["view.cgr"] = "V3";
            ids["ENOVIAWebViewer.jar"] = "V4";
            ids["ENOVIAWebProperties.xml"] = "V5";
            ids["ENOVIAWebViewerVersion.txt"] = "V6";
            ids["ENOVIAWebToolbars.xml"] = "V7";
            ENOVWebPublish servlet = new ENOVWebPublish();

            String publish = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><?xml-stylesheet type=\"text/xsl\" href=\"C:\\pub\\Publish.xsl\"?><Publish><Image><Property name=\"Path\">C:/pub/img.png</Property></Image><Viewer><Property name=\"Path\">/pub/view.cgr</Property></Viewer></Publish>";
            // Both C:\pub\Publish.xsl and C:/pub/img.png reduce to the bare file name before
            // lookup, and the output loses the XML declaration.
            Assert.Equal("<?xml-stylesheet type=\"text/xsl\" href=\"V1\"?><Publish><Image><Property name=\"Path\">V2</Property></Image><Viewer><Property name=\"Path\">V3</Property></Viewer></Publish>", text(servlet.ChangePublishSrc(ids, com.ms.vjsharp.lang.StringImpl.getBytes(publish))));

            String script = "a('ENOVIAWebViewer.jar'); b('./ENOVIAWebProperties.xml'); c('ENOVIAWebViewer.jar');";
            // Every occurrence is replaced, the repeated jar included, and a ./ prefix goes with
            // the name.
            Assert.Equal("a('V4'); b('V5'); c('V4');", text(servlet.chgJavaScript(ids, com.ms.vjsharp.lang.StringImpl.getBytes(script))));

            String properties = "<Properties><ENOVIAWebVersion>5</ENOVIAWebVersion><ENOVIAWebViewerToolbars>t.xml</ENOVIAWebViewerToolbars></Properties>";
            // The element texts are replaced by the ids of ENOVIAWebViewerVersion.txt and
            // ENOVIAWebToolbars.xml whatever they held before (5, t.xml).
            Assert.Equal("<Properties><ENOVIAWebVersion>V6</ENOVIAWebVersion><ENOVIAWebViewerToolbars>V7</ENOVIAWebViewerToolbars></Properties>", text(servlet.chgENOVWebProperties(ids, com.ms.vjsharp.lang.StringImpl.getBytes(properties))));
        }

        [Fact]
        public void queriesTheVaultByDocument()
        {
            String doc = Guid.NewGuid().ToString();
            com.tellenix_systemes.PPRNBbase.uid.PortalUID uid = savePublish(doc);
            // Exactly the one publish comes back, with its uid, type wvp and name Publish.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><QUERYRESULTS><WEC uid=\"" + uid + "\" type=\"wvp\" name=\"Publish\"/></QUERYRESULTS>", post("doc.wvq", file("UIDList", doc)));
            // A UID that no WEC holds gives the empty QUERYRESULTS, not an error.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><QUERYRESULTS></QUERYRESULTS>", post("doc.wvq", file("UIDList", Guid.NewGuid().ToString())));
        }

        [Fact]
        public void extractsWhatWasSaved()
        {
            com.tellenix_systemes.PPRNBbase.uid.PortalUID uid = savePublish(Guid.NewGuid().ToString());
            // Extraction returns the stored results bytes unchanged.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><BOOKMARKEDDATA><Part/></BOOKMARKEDDATA>", post("doc.wve", file("UID", uid.ToString())));
            // An unknown UID gives an empty response.
            Assert.Equal("", post("doc.wve", file("UID", "Workspace/wvp/unknown")));
        }

        [Fact]
        public void offersToOpenAPublishOnly()
        {
            com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionAdapterSessionIF adapter = new ObjectAction.ActionAdapterWVPublish();
            com.tellenix_systemes.catjsystem.CATSession session = com.tellenix_systemes.catjsystem.CATSession.getCurrentSession();
            // A publish offers just one action.
            com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRep action = Assert.Single(adapter.getActionsOn(session, new com.tellenix_systemes.PPRNBbase.uid.PortalUID[] { savePublish(Guid.NewGuid().ToString()) }));
            Assert.Equal("OpenPublishInIE", action.id);
            Assert.Equal("Open publish", action.alias);

            String doc = Guid.NewGuid().ToString();
            post("doc.wvb", file("UIDList", doc));
            // A bookmark saved with no view file still gets a WEC, and it offers no actions.
            Assert.Empty(adapter.getActionsOn(session, new com.tellenix_systemes.PPRNBbase.uid.PortalUID[] { saved(doc)[0].Key }));
        }

        [Fact]
        public void opensThePublishUrl()
        {
            com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionControlerIF controler = new ObjectAction.ActionControlerWVPublish();
            com.tellenix_systemes.catjwsinfra.SessionToken token = new com.tellenix_systemes.catjwsinfra.SessionToken();
            com.tellenix_systemes.PPRNBbase.uid.PortalUID uid = savePublish(Guid.NewGuid().ToString());
            // A vault UID is turned into /vault/ plus its text by the convertor the registry holds
            // for the Workspace adapter.
            Assert.Equal("/vault/" + uid, ((com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl) controler.getActionControler(token, "OpenPublishInIE", new com.tellenix_systemes.PPRNBbase.uid.PortalUID[] { uid })).url);

            com.tellenix_systemes.PPRNBbase.uid.PortalUID remote = new com.tellenix_systemes.PPRNBbase.uid.PortalUID("RemoteFile", "wvp", "7");
            // For an adapter with no convertor the url is the UID's own text.
            Assert.Equal("RemoteFile/wvp/7", ((com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl) controler.getActionControler(token, "OpenPublishInIE", new com.tellenix_systemes.PPRNBbase.uid.PortalUID[] { remote })).url);
            // An action id other than OpenPublishInIE gives null.
            Assert.Null(controler.getActionControler(token, "Other", new com.tellenix_systemes.PPRNBbase.uid.PortalUID[] { uid }));
        }
    }
}
