// The example host: does the portal's part and no more. It POSTs each file named on the command line to the
// servlet, writes any response, then lists the object actions on each WEC that the vault holds.

using System;

namespace com.tellenix_systemes.enovwebpublishservlet.example
{
    public class Program
    {
        public static void Main(String[] args)
        {
            // The one session object serves every request and the action listing below.
            com.tellenix_systemes.catjsystem.CATSession session = com.tellenix_systemes.catjsystem.CATSession.getCurrentSession();
            foreach (String file in args)
            {
                // Each file's bytes go to the servlet unchanged, with their count as the
                // Content-Length.
                byte[] body = System.IO.File.ReadAllBytes(file);
                java.io.ByteArrayOutputStream response = new java.io.ByteArrayOutputStream();
                new ENOVWebPublish().request("/", session, new com.tellenix_systemes.catjsystem.CATServletRequest("POST", body.Length, new java.io.InputStream(new System.IO.MemoryStream(body)), response));
                // Only a non-empty response is printed, decoded as UTF-8 by
                // ByteArrayOutputStream.ToString.
                if (response.toByteArray().Length > 0)
                {
                    Console.WriteLine(response.ToString());
                }
            }

            com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionAdapterSessionIF adapter = new ObjectAction.ActionAdapterWVPublish();
            com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionControlerIF controler = new ObjectAction.ActionControlerWVPublish();
            // The vault is read after all posts, so WECs saved by these requests are listed too.
            foreach (System.Collections.Generic.KeyValuePair<com.tellenix_systemes.PPRNBbase.uid.PortalUID, com.tellenix_systemes.PPRNBregistry.wec.WEC> entry in com.tellenix_systemes.PPRNBregistry.wec.WECServices.listWECs())
            {
                // Each WEC is asked about alone, in a one-element array, so the actions listed are
                // for that WEC only.
                com.tellenix_systemes.PPRNBbase.uid.PortalUID[] uids = new com.tellenix_systemes.PPRNBbase.uid.PortalUID[] { entry.Key };
                foreach (com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRep action in adapter.getActionsOn(session, uids))
                {
                    // Each offered action id goes back to the controler with the same UIDs and a
                    // new SessionToken; the result is cast to ActionCtrl to read its url.
                    com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl ctrl = (com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl) controler.getActionControler(new com.tellenix_systemes.catjwsinfra.SessionToken(), action.id, uids);
                    // For a publish saved first in this host the line reads Workspace/wvp/1 :
                    // OpenPublishInIE (Open publish) opens /vault/Workspace/wvp/1.
                    Console.WriteLine(entry.Key + " : " + action.id + " (" + action.alias + ") opens " + ctrl.url);
                }
            }
        }
    }
}
