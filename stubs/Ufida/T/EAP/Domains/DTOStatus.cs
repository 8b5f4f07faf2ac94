// Stand-in for the platform's DTO state (Ufida.T.EAP.Domains.DTOStatus). The parts read and set it under several
// names; each alias below has the value of the state it names, so a state set under one name is read under the other.
namespace Ufida.T.EAP.Domains
{
    public enum DTOStatus
    {
        New = 0,
        Unchanged = 1,
        Modified = 2,
        Deleted = 3,

        Create = New,
        UnChanged = Unchanged,
        Modify = Modified,
        Update = Modified,
        Updated = Modified,
        Delete = Deleted,
        ToDelete = Deleted
    }
}
