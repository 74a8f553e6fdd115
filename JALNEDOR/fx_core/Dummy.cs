/*
 * Declares the namespaces fx_core, fx_core.utils and fx_core.impl, each holding a class dummy
 * whose fun does nothing.
 */
namespace fx_core
{
    public class dummy
    {
        public void fun()
        {
        }
    }
}

namespace fx_core.utils
{
    public class dummy
    {
        public void fun()
        {
        }
    }
}

namespace fx_core.impl
{
    public class dummy
    {
        public void fun()
        {
        }
    }
}
