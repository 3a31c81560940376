/*
 * Offers one open action for a selection whose first UID comes from one of five accepted adapters
 * and has the type "wvp". The action is labelled from the session's message catalog, and its id is
 * the one that ActionControlerWVPublish answers.
 */
#region Microsoft.VisualJ.Upgrade 20011001

using System;

#endregion Microsoft.VisualJ.Upgrade 20011001

namespace com.tellenix_systemes.enovwebpublishservlet.ObjectAction
{
    public class ActionAdapterWVPublish : com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionAdapterSessionIF
    {
        //---------------------------------------------------
        public virtual com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRepSet getActionsOn(com.tellenix_systemes.catjsystem.CATSession iSession, com.tellenix_systemes.PPRNBbase.uid.PortalUID[] iUids)
        {
            com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRepSet result = new com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRepSet();

            // Only the first UID is examined, and a null or empty array gives an empty set.
            if (iUids != null && iUids.Length > 0)
            {
                com.tellenix_systemes.PPRNBbase.uid.PortalUID uid = iUids[0];
                String businessId = uid.getAdapter();
                if ("RemoteFile".Equals(businessId) || "DeclarativeFile".Equals(businessId) || "Workspace".Equals(businessId) || "Classic VPM1".Equals(businessId) || "ENOVIA".Equals(businessId))
                {
                    if (uid.getType() == "wvp")
                    {
                        // The id "OpenPublishInIE" ties this entry to ActionControlerWVPublish;
                        // the label comes from the catalog under the key "OpenPublish".
                        com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRep action = new com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRep("OpenPublishInIE", iSession.getMessageCatalog().get("OpenPublish", "open.Alias"), "", "$/I_CMD_PNROpen.gif", true);
                        result.addActionRep(action);
                    }
                }
            }


            return result;
        }

    }
}
