// The platform namespace that five DTO files of this part import without using a type from it: declared here so the import resolves.
namespace Ufida.T.EAP.MDA { }
