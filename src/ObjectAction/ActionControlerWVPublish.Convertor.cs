using System;

namespace com.tellenix_systemes.enovwebpublishservlet.ObjectAction
{
    public partial class ActionControlerWVPublish
    {
        // The convertor of that kind that the portal's registry holds for the adapter; null where it holds none.
        private com.tellenix_systemes.PPRNBbase.convertor.ConvertorIF getConvertor(String iAdapter, int iKind)
        {
            return com.tellenix_systemes.PPRNBregistry.convertor.ConvertorRegistry.getConvertor(iAdapter, iKind);
        }
    }
}
