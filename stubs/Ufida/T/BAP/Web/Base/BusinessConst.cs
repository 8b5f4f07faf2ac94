// Stand-in for the platform's names of card and grid settings (Ufida.T.BAP.Web.Base.BusinessConst): the keys the page's script reads.
namespace Ufida.T.BAP.Web.Base
{
    public static class BusinessConst
    {
        public const string ONREFCHANGED = "OnRefChanged";
        public const string ONHEADREFCHANGEDHANDLER = "OnHeadRefChangedHandler";
        public const string ONBODYREFCHANGED = "OnBodyRefChanged";
        public const string ONBODYREFCHANGEDHANDLER = "OnBodyRefChangedHandler";
        public const string EMPTY_ROW_COUNT = "EmptyRowCount";
        public const string TABLE_FIXED_HEIGHT = "TableFixedHeight";
        public const string TABLE_CARD_FIXED_HEIGHT = "TableCardFixedHeight";
    }
}
