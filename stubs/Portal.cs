// Stand-in for the document portal that loads the servlet: its servlet API and session (catjsystem, catjwsinfra),
// its UIDs and convertors (PPRNBbase) and its registry (PPRNBregistry) with an in-memory vault of WECs;
// only the members that the servlet and its object actions call, and what the host needs to join them.

using System;

namespace com.tellenix_systemes.catjsystem
{
    public abstract class CATServlet
    {
        public abstract void request(String iPathInfo, CATSession iSession, CATServletRequest iRequest);
    }

    public class CATServletRequest
    {
        private String method;
        private int contentLength;
        private java.io.InputStream input;
        private java.io.OutputStream output;

        public CATServletRequest(String iMethod, int iContentLength, java.io.InputStream iInput, java.io.OutputStream iOutput)
        {
            method = iMethod;
            contentLength = iContentLength;
            input = iInput;
            output = iOutput;
        }

        public virtual String getMethod()
        {
            return method;
        }

        public virtual int getContentLength()
        {
            return contentLength;
        }

        public virtual void setContentLength(int iLength)
        {
            contentLength = iLength;
        }

        public virtual java.io.InputStream getInput()
        {
            return input;
        }

        public virtual java.io.OutputStream getOutput()
        {
            return output;
        }
    }

    // The one session of this host: the user who runs it.
    public class CATSession
    {
        private static CATSession current = new CATSession();

        public static CATSession getCurrentSession()
        {
            return current;
        }

        public virtual String getUserID()
        {
            return Environment.UserName;
        }

        public virtual CATMessageCatalog getMessageCatalog()
        {
            return new CATMessageCatalog();
        }
    }

    // Reads a catalog from the key=value file NAME.properties beside the program.
    public class CATMessageCatalog
    {
        public virtual String get(String iCatalog, String iKey)
        {
            foreach (String line in System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, iCatalog + ".properties")))
            {
                int equal = line.IndexOf('=');
                if (equal > 0 && line.Substring(0, equal).Trim() == iKey)
                {
                    return line.Substring(equal + 1).Trim();
                }
            }
            return null;
        }
    }
}

namespace com.tellenix_systemes.catjsystem.catjsysso
{
    public class CATBase64Utils
    {
        public static sbyte[] decode(String iEncoded)
        {
            return (sbyte[]) (System.Array) Convert.FromBase64String(iEncoded);
        }
    }
}

namespace com.tellenix_systemes.catjwsinfra
{
    public class SessionToken
    {
    }
}

namespace com.tellenix_systemes.PPRNBbase.uid
{
    public class PortalUID
    {
        private String adapter;
        private String type;
        private String id;

        public PortalUID(String iAdapter, String iType, String iID)
        {
            adapter = iAdapter;
            type = iType;
            id = iID;
        }

        public virtual String getAdapter()
        {
            return adapter;
        }

        public virtual String getType()
        {
            return type;
        }

        public override String ToString()
        {
            return adapter + "/" + type + "/" + id;
        }
    }
}

namespace com.tellenix_systemes.PPRNBbase.convertor
{
    public interface ConvertorIF
    {
        String[] convertTo(com.tellenix_systemes.catjsystem.CATSession iSession, com.tellenix_systemes.PPRNBbase.uid.PortalUID[] iUids);
    }
}

namespace com.tellenix_systemes.PPRNBregistry.convertor
{
    public class ConvertorRegistry
    {
        // The vault's adapter has a convertor of kind 3 (to the URL that the host serves a UID at); others have none.
        public static com.tellenix_systemes.PPRNBbase.convertor.ConvertorIF getConvertor(String iAdapter, int iKind)
        {
            if (iKind == 3 && com.tellenix_systemes.PPRNBregistry.wec.WECServices.ADAPTER.Equals(iAdapter))
            {
                return new URLConvertor();
            }
            return null;
        }
    }

    public class URLConvertor : com.tellenix_systemes.PPRNBbase.convertor.ConvertorIF
    {
        public virtual String[] convertTo(com.tellenix_systemes.catjsystem.CATSession iSession, com.tellenix_systemes.PPRNBbase.uid.PortalUID[] iUids)
        {
            return Array.ConvertAll(iUids, uid => "/vault/" + uid);
        }
    }
}

namespace com.tellenix_systemes.PPRNBregistry.wec
{
    public class WEC
    {
        private String type;
        private String name;
        private String description;
        private sbyte[] results;
        private sbyte[] specifications;
        private String[] metadata;

        public WEC(String iType)
        {
            type = iType;
        }

        public virtual String getType()
        {
            return type;
        }

        public virtual String getName()
        {
            return name;
        }

        public virtual void setName(String iName)
        {
            name = iName;
        }

        public virtual void setDescription(String iDescription)
        {
            description = iDescription;
        }

        public virtual sbyte[] getResults()
        {
            return results;
        }

        public virtual void setResults(com.tellenix_systemes.catjsystem.CATSession iSession, sbyte[] iResults)
        {
            results = iResults;
        }

        public virtual sbyte[] getSpecifications()
        {
            return specifications;
        }

        public virtual void setSpecifications(com.tellenix_systemes.catjsystem.CATSession iSession, sbyte[] iSpecifications)
        {
            specifications = iSpecifications;
        }

        public virtual String[] getMetadata()
        {
            return metadata;
        }

        public virtual void setMetadata(String[] iMetadata)
        {
            metadata = iMetadata;
        }
    }

    public class WECException : System.Exception
    {
        public virtual void printStackTrace()
        {
            com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(this).printStackTrace();
        }
    }

    // The vault, in memory: what is saved stays for the life of the host.
    public class WECServices
    {
        public const String ADAPTER = "Workspace";

        private static System.Collections.Generic.Dictionary<com.tellenix_systemes.PPRNBbase.uid.PortalUID, WEC> vault = new System.Collections.Generic.Dictionary<com.tellenix_systemes.PPRNBbase.uid.PortalUID, WEC>();

        public static com.tellenix_systemes.PPRNBbase.uid.PortalUID saveAndBookmarkWEC(com.tellenix_systemes.catjsystem.CATSession iSession, WEC iWec)
        {
            lock (vault)
            {
                com.tellenix_systemes.PPRNBbase.uid.PortalUID uid = new com.tellenix_systemes.PPRNBbase.uid.PortalUID(ADAPTER, iWec.getType(), (vault.Count + 1).ToString());
                vault.Add(uid, iWec);
                return uid;
            }
        }

        // What the vault holds, in the order it was saved.
        public static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<com.tellenix_systemes.PPRNBbase.uid.PortalUID, WEC>> listWECs()
        {
            lock (vault)
            {
                return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<com.tellenix_systemes.PPRNBbase.uid.PortalUID, WEC>>(vault);
            }
        }
    }
}

namespace com.tellenix_systemes.PPRNBregistry.action.interfaces
{
    public interface ActionAdapterSessionIF
    {
        com.tellenix_systemes.PPRNBregistry.action.defaultkit.ActionRepSet getActionsOn(com.tellenix_systemes.catjsystem.CATSession iSession, com.tellenix_systemes.PPRNBbase.uid.PortalUID[] iUids);
    }

    public interface ActionControlerIF
    {
        ActionCtrlIF getActionControler(com.tellenix_systemes.catjwsinfra.SessionToken sessionToken, String ActionID, com.tellenix_systemes.PPRNBbase.uid.PortalUID[] uids);
    }

    public interface ActionCtrlIF
    {
    }
}

namespace com.tellenix_systemes.PPRNBregistry.action.defaultkit
{
    public class ActionRepSet : System.Collections.Generic.List<ActionRep>
    {
        public virtual void addActionRep(ActionRep iAction)
        {
            Add(iAction);
        }
    }

    public class ActionRep
    {
        public readonly String id, alias, help, icon;
        public readonly bool enabled;

        public ActionRep(String iID, String iAlias, String iHelp, String iIcon, bool iEnabled)
        {
            id = iID;
            alias = iAlias;
            help = iHelp;
            icon = iIcon;
            enabled = iEnabled;
        }
    }

    public class ActionCtrl : com.tellenix_systemes.PPRNBregistry.action.interfaces.ActionCtrlIF
    {
        public readonly String url, target;
        public readonly int mode, option;
        public readonly Object parameters;

        public ActionCtrl(String iURL, int iMode, int iOption, String iTarget, Object iParameters)
        {
            url = iURL;
            mode = iMode;
            option = iOption;
            target = iTarget;
            parameters = iParameters;
        }
    }
}
