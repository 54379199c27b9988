// Namespaces that files import but that hold nothing of their own.
namespace RenleNo.Client
{
}

namespace RenleNo.Naming
{
}

namespace RenleNo.Library.Utils
{
}
