// Namespaces of this part that its files import but that hold no type of their own here.
namespace Ufida.T.TUFO.BP.Cache { }
namespace Ufida.T.TUFO.BP.Common.Util { }
namespace Ufida.T.TUFO.BP.Companent.BaseInfo { }
namespace Ufida.T.TUFO.BP.Data.TUFOLib { }
namespace Ufida.T.TUFO.BP.Optimization.BP { }
namespace Ufida.T.TUFO.BP.Parameter { }
