// Stand-in for the InControl input library (not available here): why a binding captured while listening was refused.
namespace InControl
{
    public enum BindingSourceRejectionType
    {
        None,
        DuplicateBindingsDisallowedByAction,
        DuplicateBindingsDisallowedBySet
    }
}
