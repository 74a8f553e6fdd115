/*
 * Declares an empty PlanarGeo class with only a parameterless constructor.
 */
namespace IntMath
{
    public class PlanarGeo
    {
        public PlanarGeo()
        {
        }
    }
}
