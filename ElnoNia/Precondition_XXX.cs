/*
 * Test precondition that ignores its context; Check returns false on every call.
 */
namespace ElnoNia
{
    /// <summary>
    /// Test
    /// </summary>
    public class Precondition_XXX : AIBTPrecondition
    {
        public Precondition_XXX(object context)
            : base(context)
        {
            
        }

        public override bool Check() {
            return false;
        }
    }
}
