/*
 * Common base for composite nodes; it only passes the constructor arguments through to AIBTNode.
 */
namespace ElnoNia
{
    public class AIBTNodeControl : AIBTNode
    {
        public AIBTNodeControl(AIBehavioursTree tree, AIBTPrecondition pre_condition, int priority)
                : base(tree, pre_condition, priority)
        {
        }
    }
}
