/*
 * Turns the "OpenPublishInIE" action on a single UID into a controller that opens a URL. The URL
 * is the first result of the adapter's convertor when getConvertor returns one, and the UID's
 * string form otherwise.
 */
#region Microsoft.VisualJ.Upgrade 20011001

using System;

#endregion Microsoft.VisualJ.Upgrade 20011001

namespace com.tellenix_systemes.enovwebpublishservlet.ObjectAction
{
    public partial class ActionControlerWVPublish : com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionControlerIF
    {
        public virtual com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionCtrlIF getActionControler(com.tellenix_systemes.catjwsinfra.SessionToken sessionToken, String ActionID, com.tellenix_systemes.PPRNBbase.uid.PortalUID[] uids)
        {
            // Any other action id, or a selection that is not exactly one UID, makes the method
            // return null.
            if ("OpenPublishInIE".Equals(ActionID))
            {
                if (uids != null && uids.Length == 1)
                {
                    com.tellenix_systemes.catjsystem.CATSession session = com.tellenix_systemes.catjsystem.CATSession.getCurrentSession();

                    com.tellenix_systemes.PPRNBbase.convertor.ConvertorIF convertor = getConvertor(uids[0].getAdapter(), 3);
                    if (convertor != null)
                    {
                        // Only the first converted URL is used.
                        String[] urls = convertor.convertTo(session, uids);

                        Console.WriteLine("c_convertor urls[0]=" + urls[0]);
                        com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl action = getAction(session, urls[0]);


                        return action;
                    }
                    else
                    {
                        com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl action = getAction(session, uids[0].ToString());

                        return action;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the URL in an ActionCtrl with fixed arguments 5, 1, "JDialog" and null, logging
        /// the URL first.
        /// </summary>
        private com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl getAction(com.tellenix_systemes.catjsystem.CATSession iSession, String iURL)
        {
            com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl action = null;

            Console.WriteLine("URL=" + iURL);

            action = new com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionCtrl(iURL, 5, 1, "JDialog", null);

            return action;
        }
    }
 
}
